/*
 * Describes one image to produce: its file name, pixel size and fill, plus metadata such as
 * category, text, border radius, display ratio and target frameworks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Common.Data.ImageService
{
  public class ImageDefinition
  {
    public string FileName { get; set; }

    public int Height { get; set; }

    public int Width { get; set; }

    public string Fill { get; set; }

    public ImageDefinitionMetadata MetaData { get; set; }
  }

  public class ImageDefinitionMetadata
  {
    public string Category { get; set; }

    public string SubCategory { get; set; }

    public string Text { get; set; }

    public bool BorderRadius { get; set; }

    public float DisplayRatio { get; set; }

    public bool Required { get; set; }

    public IEnumerable<string> Frameworks { get; set; }

    public ImageDefinitionMetadata()
    {
      // Unset metadata has a display ratio of 1 and an empty, non-null framework list.
      DisplayRatio = 1;
      Frameworks = Enumerable.Empty<String>();
    }
  }
}
