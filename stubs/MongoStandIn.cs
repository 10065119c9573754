// Stand-in for a MongoDB server, which can't be installed here: OP_MSG on loopback for the driver
// (load-balanced) to create, insert into and list collections, kept per Start().
using System.Net;
using System.Net.Sockets;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

public static class MongoStandIn
{
    public static string Start()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var collections = new HashSet<BsonDocument>();
        Task.Run(() => { while (true) { var stream = listener.AcceptTcpClient().GetStream(); Task.Run(() => Serve(stream, collections)); } });
        return $"mongodb://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/?loadBalanced=true";
    }

    static void Serve(Stream stream, HashSet<BsonDocument> collections)
    {
        var (reader, writer) = (new BinaryReader(stream), new BinaryWriter(stream));
        while (true)
        {
            var (length, requestId) = (reader.ReadInt32(), reader.ReadInt32());
            // Past responseTo, opCode, flagBits and kind 0; a kind-1 section is skipped.
            var command = BsonSerializer.Deserialize<BsonDocument>(reader.ReadBytes(length - 8)[13..]);
            var reply = new BsonDocument("ok", 1);
            lock (collections)
                switch (command.GetElement(0).Name)
                {
                    case "hello": reply.Add("serviceId", ObjectId.GenerateNewId()).Add("maxWireVersion", 21); break;
                    case "create" or "insert": collections.Add(new("name", command[0])); break;
                    case "listCollections":
                        // Filters match only by exact equality of top-level fields, unlike a
                        // MongoDB server, which also accepts query operators.
                        reply.Add("cursor", new BsonDocument { { "id", 0L }, { "ns", command["$db"] + ".$cmd.listCollections" },
                            { "firstBatch", new BsonArray(collections.Where(c => command.GetValue("filter", new BsonDocument()).AsBsonDocument.All(f => c.GetValue(f.Name, null) == f.Value))) } });
                        break;
                    // Any other command gets a reply of ok 0, where a real server would run it.
                    default: reply["ok"] = 0; break;
                }
            var bytes = reply.ToBson();
            foreach (var field in new[] { bytes.Length + 21, 0, requestId, 2013, 0 }) writer.Write(field);
            writer.Write((byte)0);
            writer.Write(bytes);
        }
    }
}
