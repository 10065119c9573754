namespace NorvaNia.MongoDB.DbContext.Initialization;

/// <summary>
/// Interface for ensuring database schema exists.
/// Implement this interface and use <see cref="EnsureSchemaBase{TContext}"/> for easier implementation.
/// </summary>
public interface IEnsureSchema
{
    /// <summary>
    /// Executes the schema initialization logic.
    /// Called when <see cref="ServiceProviderExtensions.InitializeMongoDB"/> is invoked.
    /// </summary>
    Task ExecuteAsync();
}
