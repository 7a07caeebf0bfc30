using System;
using System.IO;
using System.Text;
namespace Telerik.Windows.Controls.Map{internal class BackgroundShapeFileReaderParameters:BackgroundFileReaderBaseParameters{public Uri DataSource{get;set;}public Stream StreamDataSource{get;set;}public int StreamDataSourceContentLength{get;set;}public Encoding Encoding{get;set;}public bool WaitForData{get;set;}}}
