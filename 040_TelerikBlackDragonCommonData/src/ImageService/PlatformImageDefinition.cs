/*
 * Groups the icon, splash screen and nine-patch image definitions of one device platform for
 * data-contract serialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Data.ImageService
{
  [DataContract]
  public class PlatformImageDefinition : IPlatformImageDefinition
  {
    [DataMember]
    public DevicePlatform Platform { get; set; }

    [DataMember]
    public IEnumerable<ImageDefinition> Icons { get; set; }

    [DataMember]
    public IEnumerable<ImageDefinition> SplashScreens { get; set; }

    /// <summary>
    /// Serialized as "9Patch", a name a C# identifier cannot have because it starts with a digit.
    /// </summary>
    [DataMember(Name = "9Patch")]
    public IEnumerable<ImageDefinition> NinePatch { get; set; }

    public PlatformImageDefinition()
    {
      // A newly constructed instance exposes empty, non-null image lists.
      this.Icons = Enumerable.Empty<ImageDefinition>();
      this.SplashScreens = Enumerable.Empty<ImageDefinition>();
      this.NinePatch = Enumerable.Empty<ImageDefinition>();
    }
  }
}
