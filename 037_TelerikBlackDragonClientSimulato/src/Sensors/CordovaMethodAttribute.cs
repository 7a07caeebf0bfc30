using System;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// Attribute, which denotes that the given member
    /// method should be used as cordova sensor method
    /// name in order the app to be able to call requests
    /// to it.
    /// </summary>
    public class CordovaMethodAttribute : Attribute
    {
        /// <summary>
        /// Gets the name of the cordova method.
        /// </summary>
        /// <value>
        /// The name of the cordova method.
        /// </value>
        public string CordovaMethodName
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CordovaMethodAttribute"/> class.
        /// </summary>
        /// <param name="cordovaMethodName">Name of the cordova method.</param>
        public CordovaMethodAttribute(string cordovaMethodName)
        {
            // This name, not the C# method name, is what the app uses to call the method.
            this.CordovaMethodName = cordovaMethodName;
        }
    }
}
