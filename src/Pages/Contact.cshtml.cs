/*
 * Page model that sets a fixed message for the contact page on each GET.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Portal.Pages
{
    public class ContactModel : PageModel
    {
        public string Message { get; set; }

        public void OnGet()
        {
            Message = "Your contact page.";
        }
    }
}
