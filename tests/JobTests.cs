using Microsoft.Extensions.DependencyInjection;
using MongoDB.Bson;
using MongoDB.Driver;
using NorvaNia.MongoDB.DbContext;
using NorvaNia.MongoDB.DbContext.Initialization;

public class Order { public string Id { get; set; } }
public class Receipt { public Guid Id { get; set; } }
public class Note { public ObjectId? Id { get; set; } }

public class OrderSchema(MongoDbContext context, List<bool> seen) : EnsureSchemaBase<MongoDbContext>(context)
{
    public override async Task ExecuteAsync()
    {
        seen.Add(await CollectionExistsAsync<Order>());
        // The collection is created only when it is absent, which is why the second registered
        // step records true.
        if (!seen[^1]) await context.Database.CreateCollectionAsync(context.GetCollectionName<Order>());
    }
}

public class JobTests
{
    static MongoDbContext Context() => new(new MongoClient(MongoStandIn.Start()).GetDatabase("shop"));

    [Fact]
    public async Task SchemaStepsRunOnceEachInOrder()
    {
        var seen = new List<bool>();
        await new ServiceCollection().AddSingleton(Context()).AddSingleton(seen).AddSingleton<IEnsureSchema, OrderSchema>()
            .AddSingleton<IEnsureSchema, OrderSchema>().BuildServiceProvider().InitializeMongoDB();
        Assert.Equal([false, true], seen);
    }

    [Fact]
    public async Task InsertedDocumentsGetIdsByType()
    {
        var database = Context().Database;
        var (order, receipt, note) = (new Order(), new Receipt(), new Note());
        await database.GetCollection<Order>("Order").InsertOneAsync(order);
        await database.GetCollection<Receipt>("Receipt").InsertOneAsync(receipt);
        await database.GetCollection<Note>("Note").InsertOneAsync(note);
        // A string id must come back holding the text of an ObjectId that is stored as _id.
        Assert.Equal(order.Id, order.ToBsonDocument()["_id"].AsObjectId.ToString());
        Assert.Equal(BsonBinarySubType.UuidStandard, receipt.ToBsonDocument()["_id"].AsBsonBinaryData.SubType);
        Assert.NotEqual(Guid.Empty, receipt.Id);
        Assert.NotNull(note.Id);
    }
}
