/*
 * Builds a SOAP request envelope, posts it to the gateway address read from configuration and
 * shows the raw XML reply on the About page. OnGet assembles the envelope as text, parses it into
 * an XmlDocument and writes it to the request body. It then blocks until the response arrives and
 * copies the whole body into Message for the view. Every GET of the page makes one outbound call,
 * and any network or HTTP error surfaces as an exception from OnGet.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Configuration;

namespace Portal.Pages
{
    public class AboutModel : PageModel
    {
        /// <summary>
        /// Supplies the GatewayUrl setting that the request is sent to.
        /// </summary>
        private readonly IConfiguration _configuration;

        public AboutModel(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public string Message { get; set; }

        public void OnGet()
        {
            XmlDocument soapEnvelopeXml = new XmlDocument();
            StringBuilder xmlString = new StringBuilder();
            xmlString.Append(@"<?xml version=""1.0"" encoding=""windows-1252""?>");
            xmlString.Append(@"<SOAP-ENV:Envelope xmlns:SOAP-ENV=""http://schemas.xmlsoap.org/soap/envelope/"">");
            xmlString.Append(@"<SOAP-ENV:Header>");
            xmlString.Append(@"<mh:MonsterHeader xmlns:mh=""http://schemas.monster.com/MonsterHeader"">");
            xmlString.Append(@"<mh:MessageData>");
            xmlString.Append(@"<mh:MessageId>1 1</mh:MessageId>");
            // The timestamp is an xs:dateTime in UTC, whatever the server's culture.
            xmlString.Append(@"<mh:Timestamp>" + XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc) + @"</mh:Timestamp>");
            xmlString.Append(@"</mh:MessageData>");
            xmlString.Append(@"</mh:MonsterHeader>");
            xmlString.Append(@"<wsse:Security xmlns:wsse=""http://schemas.xmlsoap.org/ws/2002/04/secext"">");
            xmlString.Append(@"<wsse:UsernameToken>");
            xmlString.Append(@"<wsse:Username>portal.user01</wsse:Username>");
            xmlString.Append(@"<wsse:Password>PASSWORD_PLACEHOLDER</wsse:Password>");
            xmlString.Append(@"</wsse:UsernameToken>");
            xmlString.Append(@"</wsse:Security>");
            xmlString.Append(@"</SOAP-ENV:Header>");
            xmlString.Append(@"<SOAP-ENV:Body>");
            xmlString.Append(@"<InventoriesQuery xmlns=""https://schemas.monster.com/Monster""  xmlns:xsi=""https://www.w3.org/2001/XMLSchema-instance"">");
            xmlString.Append(@"<LicenseFilter monsterId=""1"">Current</LicenseFilter>");
            xmlString.Append(@"<LicenseType monsterId=""3"">Resume Search</LicenseType>");
            xmlString.Append(@"</InventoriesQuery>");
            xmlString.Append(@"</SOAP-ENV:Body>");
            xmlString.Append(@"</SOAP-ENV:Envelope>");
            // Parsing checks that the text is well-formed XML and throws XmlException otherwise.
            // Save then writes the body using the windows-1252 encoding named in the declaration.
            soapEnvelopeXml.LoadXml(xmlString.ToString());


            // If the GatewayUrl key is missing, the lookup yields null and WebRequest.Create
            // throws.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(_configuration["GatewayUrl"]);
            webRequest.Accept = "text/xml";
            webRequest.ContentType = "text/xml; charset=windows-1252";
            webRequest.Method = "POST";
            using (Stream stream = webRequest.GetRequestStream())
            {
                soapEnvelopeXml.Save(stream);
            }

            // BeginGetResponse followed by WaitOne blocks the request thread until the reply
            // arrives, so the call is synchronous in effect.
            IAsyncResult asyncResult = webRequest.BeginGetResponse(null, null);
            asyncResult.AsyncWaitHandle.WaitOne();


            string soapResult;
            // EndGetResponse throws WebException for failure status codes, so Message is set only
            // when the gateway answers successfully.
            using (WebResponse webResponse = webRequest.EndGetResponse(asyncResult))
            {
                using (StreamReader rd = new StreamReader(webResponse.GetResponseStream()))
                {
                    soapResult = rd.ReadToEnd();
                }
                Message = soapResult;
            }
        }
    }
}
