/*
 * Contract for showing, hiding and configuring the start page, with an extension that shows it
 * conditionally.
 */
using System;

namespace Telerik.BlackDragon.Client.StartPage.Services
{
    public interface IStartPageService
    {
        event EventHandler BeforeShow;

        event EventHandler BeforeHide;

        bool ShowOnStartup { get; set; }

        void Show();

        void Hide();
    }

    public static class StartPageServiceExtensions
    {
        /// <summary>
        /// Calls Show only when ShowOnStartup reads true; otherwise does nothing.
        /// </summary>
        public static void ShowIfEnabled(this IStartPageService startPageService)
        {
            if (startPageService.ShowOnStartup)
            {
                startPageService.Show();
            }
        }
    }
}
