// Stand-in backend, the tag editor (administrators only): search tags by tag or keywords, a tag's
// details, the classes, types and channels a tag may take, and saving a tag (a new one gets the
// next TagId). Answers are ApiResponseResult values, as the client reads them.
using ApiServer.Store;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Tags;

namespace ApiServer.Endpoints;

public static class TagEndpoints
{
    public static void AddServices(IServiceCollection services) => services.AddSingleton(_ => TagStore.Load());

    public static void Map(WebApplication app)
    {
        var tags = app.MapGroup("/api/Tag").RequireAuthorization(PolicyType.IsAdmin);

        tags.MapGet("/SearchByKeyword/{term}", (string term, TagStore store) => Ok(store.Search(term, t => t.Keywords)));
        tags.MapGet("/SearchByTag/{term}", (string term, TagStore store) => Ok(store.Search(term, t => t.Tag)));
        tags.MapGet("/TagDetail/{id:int}", (int id, TagStore store) =>
            store.Tags.FirstOrDefault(t => t.TagId == id && t.Deleted != true) is { } tag
                ? Ok(tag)
                : Results.Ok(new ApiResponseResult<TETag> { Message = $"No tag {id}." }));
        tags.MapGet("/TagClasses", (TagStore store) => Ok(store.Classes));
        tags.MapGet("/TagTypes", (TagStore store) => Ok(store.Types));
        tags.MapGet("/TagChannels", (TagStore store) => Ok(store.Channels));

        tags.MapPost("/SaveTag", (TETag tag, HttpContext context, TagStore store) =>
        {
            lock (store)
            {
                var index = store.Tags.FindIndex(t => t.TagId == tag.TagId);
                if (tag.TagId <= 0 || index < 0)
                {
                    tag.TagId = store.Tags.Select(t => t.TagId).DefaultIfEmpty().Max() + 1;
                    store.Tags.Add(tag);
                }
                else
                    store.Tags[index] = tag;
                tag.LastEditedBy = context.CurrentUser()?.Name ?? tag.LastEditedBy;
                tag.LastEditedDate = DateTime.Now;
                return Ok(tag);
            }
        });
    }

    private static IResult Ok<T>(T result) => Results.Ok(new ApiResponseResult<T> { Success = true, Result = result });
}
