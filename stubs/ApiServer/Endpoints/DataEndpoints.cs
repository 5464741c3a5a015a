// Part of the stand-in backend: registers the shared seed-data stores that several areas compute on
// (the catalogue, the orders side of the ERP and the logos on file), each loaded once per host from
// its Data/*.json file. No endpoints here.
using ApiServer.Store;

namespace ApiServer.Endpoints;

public static class DataEndpoints
{
    public static void AddServices(IServiceCollection services)
    {
        services.AddSingleton(_ => CatalogStore.Load());
        services.AddSingleton(_ => OrderStore.Load());
        services.AddSingleton(_ => LogoStore.Load());
    }
}
