/*
 * Base class for schema initializers that InitializeMongoDB runs. Subclasses supply ExecuteAsync
 * and can check whether a document type's collection already exists.
 */
using MongoDB.Bson;
using MongoDB.Driver;

namespace NorvaNia.MongoDB.DbContext.Initialization;

public abstract class EnsureSchemaBase<TContext>(TContext context) : IEnsureSchema
    where TContext : MongoDbContext
{
    public abstract Task ExecuteAsync();
    public async Task<bool> CollectionExistsAsync<TDocument>()
    {
        var collectionName = context.GetCollectionName<TDocument>();
        // The filter matches only a collection whose name equals the context's collection name
        // exactly.
        var filter = new BsonDocument("name", collectionName);
        var collections = await context.Database.ListCollectionsAsync(new ListCollectionsOptions { Filter = filter });
        return await collections.AnyAsync();
    }
}
