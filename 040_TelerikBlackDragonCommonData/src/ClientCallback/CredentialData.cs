/*
 * Plain holder for a username and password pair, without validation.
 */
namespace Telerik.BlackDragon.Common.Data.ClientCallback
{
  public class CredentialData
  {
    public string Username { get; set; }

    public string Password { get; set; }
  }
}
