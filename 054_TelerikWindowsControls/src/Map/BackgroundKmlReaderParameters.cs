/*
 * Adds no members and reuses the base file-reader parameters unchanged.
 */
namespace Telerik.Windows.Controls.Map 
{ 
    internal class BackgroundKmlReaderParameters : BackgroundFileReaderBaseParameters 
    { 
    } 
} 
