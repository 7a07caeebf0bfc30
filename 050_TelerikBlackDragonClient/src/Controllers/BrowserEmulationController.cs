/*
 * Adds no members and keeps all behaviour from BrowserEmulationControllerBase.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    public class BrowserEmulationController : BrowserEmulationControllerBase
    {
    }
}
