/*
 * Extends OutputInfo with a pane GUID for Visual Studio output.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public class VisualStudioOutputInfo : OutputInfo
    {
        public Guid PaneGuid { get; set; }
    }
}
