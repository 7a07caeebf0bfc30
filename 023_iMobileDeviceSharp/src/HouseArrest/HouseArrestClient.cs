/*
 * Asks the device's house_arrest service to vend one app's Documents folder or its whole
 * container, then turns the same stream into an AFC file client. Both public methods differ only
 * in the command string they pass to GetAfcClientCoreAsync. That method sends one plist dictionary
 * with Command and Identifier keys and waits for one reply.
 */
using System;

using System.Net.Sockets;
using System.Threading.Tasks;
using iMobileDeviceSharp.Transport;
using CE.iPhone.PList;
using iMobileDeviceSharp.Afc;



namespace iMobileDeviceSharp.HouseArrest
{
    public static class HouseArrestClient
    {

        public static Task<AfcClient> GetAfcClientForAppDocumentsAsync(IStreamConnection houseArrestConnection, string applicationIdentifier)
        {
            return GetAfcClientCoreAsync(houseArrestConnection, applicationIdentifier, "VendDocuments");
        }

        public static Task<AfcClient> GetAfcClientForAppContainerAsync(IStreamConnection houseArrestConnection, string applicationIdentifier)
        {
            return GetAfcClientCoreAsync(houseArrestConnection, applicationIdentifier, "VendContainer");
        }

        private static async Task<AfcClient> GetAfcClientCoreAsync(IStreamConnection houseArrestConnection, string applicationIdentifier, string command)
        {
            // The PListConnection is used only for this single exchange; afterwards the raw
            // houseArrestConnection underneath it is handed to AfcClient.
            var connection = new PListConnection(houseArrestConnection);
            var houseArrestCommand = new PListDict
                {
                    { "Command", new PListString(command) },
                    { "Identifier", new PListString(applicationIdentifier) }
                };

            // The AfcClient is built only after a reply has arrived, so the vend command has
            // finished its round trip before any AFC traffic starts.
            var response = await connection.SendAndReceiveAsync(houseArrestCommand).ConfigureAwait(false);

            // The house_arrest connection can now be used for any AFC command.
            return new AfcClient(houseArrestConnection);
        }
    }
}
