using System;

namespace Telerik.BlackDragon.Client.StartPage.Services
{
    public interface IStartPageService
    {
        event EventHandler BeforeShow;
        event EventHandler BeforeHide;

        /// <summary>
        /// Whether the start page opens on its own at startup.
        /// </summary>
        bool ShowOnStartup { get; set; }

        void Show();

        void Hide();
    }
}
