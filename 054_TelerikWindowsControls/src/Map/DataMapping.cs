using System.ComponentModel;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Maps one field of the information layer's data source to a DataMember; both values are
    /// stored as given, without checking.
    /// </summary>
    public class DataMapping
    {
        ///<summary> 
        ///Initializes a new instance of the DataMapping class.
        ///</summary>
        [Description("Initializes a new instance of the DataMapping class.")]
        public DataMapping()
        {
        }

        ///<summary> 
        ///Initializes a new instance of the DataMapping class.
        ///</summary>
        [Description("Initializes a new instance of the DataMapping class.")]
        public DataMapping(string fieldName, DataMember valueMember)
        {
            this.FieldName = fieldName;
            this.ValueMember = valueMember;
        }
        
        ///<summary> 
        ///Gets or sets a field name in the context of the datasource the information 
        /// layer is bound to.
        ///</summary>
        [Description("Gets or sets a field name in the context of the datasource the information layer is bound to.")]
        public string FieldName { get; set; }

        
        ///<summary> 
        ///The DataMember member that should be mapped to the data field from the ItemsSource.
        ///</summary>
        [Description("The DataMember member that should be mapped to the data field from the ItemsSource.")]
        public DataMember ValueMember { get; set; }
    }
    
    
    ///<summary> 
    ///Holds the list of DataMapping items that constitute the data mappings for 
    /// a InformationLayer items source.
    ///</summary>
    [Description("Holds the list of DataMapping items that constitute the data mappings for a InformationLayer items source.")]
    public class DataMappingCollection : ObservableCollection<DataMapping>
    {
        /// <summary>
        /// Observable, so the layer can react as mappings are added or removed.
        /// </summary>
        public DataMappingCollection()
        {
        }
    }
}
