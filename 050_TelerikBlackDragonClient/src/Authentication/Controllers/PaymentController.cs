/*
 * Watches every failed HTTP request on the shared service context and, when a response has status
 * 402 Payment Required, reads its JSON body and shows the body's Message field in an error dialog.
 * The handler is attached in OnImportsSatisfied, after composition has set both imported services.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Authentication.Controllers
{
    public class PaymentController : IController, IPartImportsSatisfiedNotification
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        public IMessageDisplayService DialogService { get; set; }

        public void OnImportsSatisfied()
        {
            this.HttpServiceContext.RequestError += this.OnRequestError;
        }

        private async void OnRequestError(object sender, HttpRequestErrorEventArgs e)
        {
            // Requests that failed with no response, or with any other status code, are ignored
            // here.
            if (e.Response != null && e.Response.StatusCode == HttpStatusCode.PaymentRequired)
            {
                var content = await e.Response.Content.ReadAsStringAsync();
                dynamic error = JsonConvert.DeserializeObject<object>(content);
                // The dynamic JSON value is cast to object so that Convert.ToString receives a
                // plain argument and returns text.
                string message = Convert.ToString((object)error.Message);
                await this.DialogService.ShowErrorMessage(message, Resources.PaymentRequiredTitle);
            }
        }
    }
}
