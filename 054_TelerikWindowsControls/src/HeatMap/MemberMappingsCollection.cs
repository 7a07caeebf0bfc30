namespace Telerik.Windows.Controls.HeatMap
{
    /// <exclude/>
    public sealed class MemberMappingsCollection : DependencyObjectItemCollection<MemberMapping>
    {
        /// <exclude/>
        public MemberMappingsCollection()
        {
        }
    }
}
