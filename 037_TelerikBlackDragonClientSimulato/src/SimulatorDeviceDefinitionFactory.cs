/*
 * Builds a concrete device definition from definition data by looking up its Identifier in a table
 * of creation functions, one per built-in device; identifiers not in the table get a
 * CustomSimulatorDeviceDefinition. Android and Windows Phone definitions take only the data, while
 * iOS ones also take the imported Configuration. Any exception during lookup or construction is
 * logged and turns into a null result, which the JSON converter passes on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Simulator.DeviceDefinitions;

namespace Telerik.BlackDragon.Client.Simulator
{
    [Export]
    public class SimulatorDeviceDefinitionFactory
    {
        private readonly Dictionary<string, Func<SimulatorDeviceDefinitionData, ISimulatorDeviceDefinition>> creationMethodsByDeviceType;

        public SimulatorDeviceDefinitionFactory()
        {
            // The iOS lambdas read this.Configuration when they run, not when this table is built,
            // so the value imported after construction is the one used. Keys use the default
            // case-sensitive comparer, and a repeated key would throw here.
            this.creationMethodsByDeviceType = new Dictionary<string, Func<SimulatorDeviceDefinitionData, ISimulatorDeviceDefinition>>
            {
                ////Android devices
                {
                    AndroidPhoneSimulatorDeviceDefinition.UniqueIdentifier, dto => new AndroidPhoneSimulatorDeviceDefinition(dto)
                },
                {
                    AndroidTabletSimulatorDeviceDefinition.UniqueIdentifier, dto => new AndroidTabletSimulatorDeviceDefinition(dto)
                },

                
                ////IPad devices
                {
                    IPadSimulatorDeviceDefinition.UniqueIdentifier, dto => new IPadSimulatorDeviceDefinition(dto, this.Configuration)
                },
                {
                    IPadProSimulatorDeviceDefinition.UniqueIdentifier, dto => new IPadProSimulatorDeviceDefinition(dto, this.Configuration)
                },

                ////iPhone devices
                {
                    IPhoneSimulatorDeviceDefinition.UniqueIdentifier, dto => new IPhoneSimulatorDeviceDefinition(dto, this.Configuration)
                },
                {
                    IPhone5SimulatorDeviceDefinition.UniqueIdentifier, dto => new IPhone5SimulatorDeviceDefinition(dto, this.Configuration)
                },
                {
                    IPhone6SimulatorDeviceDefinition.UniqueIdentifier, dto => new IPhone6SimulatorDeviceDefinition(dto, this.Configuration)
                },
                {
                    IPhone6PlusSimulatorDeviceDefinition.UniqueIdentifier, dto => new IPhone6PlusSimulatorDeviceDefinition(dto, this.Configuration)
                },
                
                ////Windows Phone Devices
                {
                    WindowsPhoneSimulatorDeviceDefinition.UniqueIdentifier, dto => new WindowsPhoneSimulatorDeviceDefinition(dto)
                },
            };
        }

        /// <summary>
        /// Stays null until composition sets it, so a factory created outside composition hands
        /// null to every iOS definition.
        /// </summary>
        [Import]
        public Mobile.SimulatorConfiguration Configuration { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public ISimulatorDeviceDefinition CreateDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData)
        {
            try
            {
                Func<SimulatorDeviceDefinitionData, ISimulatorDeviceDefinition> method;
                // A null Identifier makes TryGetValue throw ArgumentNullException, which the catch
                // turns into a logged null; an unknown one falls through to the custom definition.
                if (this.creationMethodsByDeviceType.TryGetValue(deviceDefinitionData.Identifier, out method))
                {
                    return method(deviceDefinitionData);
                }

                return new CustomSimulatorDeviceDefinition(deviceDefinitionData);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return null;
        }
    }
}
