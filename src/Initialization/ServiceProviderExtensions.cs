/*
 * Resolves every registered IEnsureSchema and awaits each ExecuteAsync in sequence, so one
 * initializer finishes before the next starts.
 */
using Microsoft.Extensions.DependencyInjection;

namespace NorvaNia.MongoDB.DbContext.Initialization;

public static class ServiceProviderExtensions
{
    public static async Task InitializeMongoDB(this IServiceProvider serviceProvider)
    {
        var initializers = serviceProvider.GetServices<IEnsureSchema>();

        foreach (var initializer in initializers)
        {
            await initializer.ExecuteAsync();
        }
    }
}
