/*
 * Post-processing convention that gives a class map's id member an id generator and a serializer
 * when none is set. It chooses them by the underlying id type (string, Guid or ObjectId), and
 * leaves other types unchanged.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Bson.Serialization.IdGenerators;
using MongoDB.Bson.Serialization.Serializers;

namespace NorvaNia.MongoDB.DbContext.Serialization.Conventions;

internal sealed class IdGeneratorConvention : ConventionBase, IPostProcessingConvention
{
    public void PostProcess(BsonClassMap classMap)
    {
        var idMap = classMap.IdMemberMap;
        if (idMap is null || idMap.IdGenerator is not null)
        {
            return;
        }

        var idType = Nullable.GetUnderlyingType(idMap.MemberType) ?? idMap.MemberType;
        // Only a Nullable<T> member gets its serializer wrapped, so a Guid? id uses a nullable
        // Guid serializer.
        IBsonSerializer Fit(IBsonSerializer serializer) => idType == idMap.MemberType ? serializer : NullableSerializer.Create(serializer);
        if (idType == typeof(string))
        {
            // String ids are stored as BSON ObjectIds and are not passed through Fit.
            idMap
                .SetIdGenerator(StringObjectIdGenerator.Instance)
                .SetSerializer(new StringSerializer(BsonType.ObjectId));
        }
        else if (idType == typeof(Guid))
        {
            idMap
                .SetIdGenerator(CombGuidGenerator.Instance)
                .SetSerializer(Fit(new GuidSerializer(GuidRepresentation.Standard)));
        }
        else if (idType == typeof(ObjectId))
        {
            idMap
                .SetIdGenerator(ObjectIdGenerator.Instance)
                .SetSerializer(Fit(ObjectIdSerializer.Instance));
        }
    }
}
