using MongoDB.Bson.Serialization.Conventions;
using MongoDB.Driver;
using NorvaNia.MongoDB.DbContext.Serialization.Conventions;

namespace NorvaNia.MongoDB.DbContext;

public class MongoDbContext(IMongoDatabase database)
{
    static MongoDbContext()
    {
        // Ahead of the defaults, whose own Guid and ObjectId generators would make the convention skip them.
        ConventionRegistry.Remove("__defaults__");
        ConventionRegistry.Register(nameof(IdGeneratorConvention), new ConventionPack { new IdGeneratorConvention() }, _ => true);
        ConventionRegistry.Register("__defaults__", DefaultConventionPack.Instance, _ => true);
    }

    public IMongoDatabase Database { get; } = database;

    public string GetCollectionName<TDocument>() => typeof(TDocument).Name;
}
