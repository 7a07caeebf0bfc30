/*
 * Reads and writes the entity model graph as XML through one DataContractSerializer rooted at
 * EntityMetaData, built once in the constructor and reused by both the read and the write call.
 */
using System.Runtime.Serialization;
using System.Xml;

namespace Telerik.BlackDragon.Common.Data
{
    public class EntityModelSerializer
    {
        private readonly DataContractSerializer serializer;

        public EntityModelSerializer()
        {
            // Each node type of the graph is registered so that elements nested under the root are
            // recognized when reading and writing.
            var knownTypes = new[]
            {
                typeof (EntityModelData), typeof (EntityContainerData), typeof (EntitySetData), typeof (EntityTypeData),
                typeof (AssociationSetData), typeof (AssociationTypeData), typeof (AssociationEndData), typeof (PrimitivePropertyData),
                typeof (NavigationPropertyData)
            };

            serializer = new DataContractSerializer(typeof (EntityMetaData), knownTypes);
        }

        public EntityMetaData ReadEntityModels(XmlReader xmlReader)
        {
            var entityMetadata = (EntityMetaData) serializer.ReadObject(xmlReader);
            return entityMetadata;
        }

        public void WriteEntityModels(XmlWriter xmlWriter, EntityMetaData entityMetadata)
        {
            serializer.WriteObject(xmlWriter, entityMetadata);
        }
    }
}
