/*
 * Takes its log-to-file behaviour from the base class and only supplies "VSE" as the log prefix.
 */
using Telerik.BlackDragon.Client.Services;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Project;
using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Client.Modules.PackageManagement;
using Telerik.BlackDragon.Client;

namespace Telerik.BlackDragon.Client.Controllers
{
    public class LogToFileController : LogToFileControllerBase
    {
        protected override string LogPrefix => "VSE";
    }
}
