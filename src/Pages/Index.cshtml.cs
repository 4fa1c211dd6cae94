/*
 * Page model for the home page. Its GET handler sets no state.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Portal.Pages
{
    public class IndexModel : PageModel
    {
        public void OnGet()
        {

        }
    }
}
