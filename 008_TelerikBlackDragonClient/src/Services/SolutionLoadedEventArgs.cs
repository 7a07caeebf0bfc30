/*
 * Event payload that bundles application info, solution data and a reload flag. All three are
 * fixed by the constructor and exposed through read-only properties, so handlers cannot change
 * what other handlers see.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    public class SolutionLoadedEventArgs : EventArgs
    {
        private readonly ApplicationInfo applicationInfo;
        private readonly SolutionData solutionData;
        private readonly bool isReload;

        public ApplicationInfo ApplicationInfo
        {
            get { return this.applicationInfo; }
        }

        public SolutionData SolutionData
        {
            get { return this.solutionData; }
        }

        public bool IsReload
        {
            get { return this.isReload; }
        }

        /// <summary>
        /// Stores the arguments as given, with no null checks, so handlers can receive a null
        /// ApplicationInfo or SolutionData.
        /// </summary>
        public SolutionLoadedEventArgs(ApplicationInfo applicationInfo, SolutionData solutionData, bool isReload)
        {
            this.applicationInfo = applicationInfo;
            this.solutionData = solutionData;
            this.isReload = isReload;
        }
    }
}
