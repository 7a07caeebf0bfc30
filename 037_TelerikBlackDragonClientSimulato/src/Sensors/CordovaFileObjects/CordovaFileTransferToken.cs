/*
 * Ties a transfer id to its source, its target and the invocator that receives that transfer's
 * callbacks. All four values are fixed at construction.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
	internal class CordovaFileTransferToken
    {
	    public int Id { get; private set; }

	    public object Source { get; private set; }

	    public object Target { get; private set; }

	    public CallbackInvocator Invocator { get; private set; }

	    public CordovaFileTransferToken(int id, object source, object target, CallbackInvocator invocator)
	    {
		    this.Id = id;
		    this.Source = source;
		    this.Target = target;
		    this.Invocator = invocator;
	    }
    }
}
