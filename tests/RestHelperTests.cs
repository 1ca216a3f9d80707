using System;
using System.Net;
using System.Threading.Tasks;
using DalveLix.Common;
using DalveLix.Common.Cache;
using DalveLix.Dtos;
using DalveLix.Resources.Impl;
using Plugin.Connectivity;
using RestHelper;
using RestHelper.Exceptions;
using Xunit;

namespace DalveLix.Tests
{
    [Collection("Api")]
    public class RestHelperTests
    {
        [Fact]
        public async Task Rest_GetsAndPutsWithTheBearerTokenAndFailsWithTheStatusCode()
        {
            var token = await new UserResource(new CommonSettings(), CrossConnectivity.Current, new ApplicationCache())
                .GetToken("luca.bianchi@example.com", "panino123");
            var rest = new Rest<ClientUserDto>(Environment.GetEnvironmentVariable("DALVELIX_API_URL") + "clientuser/");

            var failed = await Assert.ThrowsAsync<ServerFailedException>(() => rest.Get(2));
            Assert.Equal(HttpStatusCode.Unauthorized, failed.ResponseStatusCode);
            var luca = await rest.AddBearerToken(token).Get(2);
            Assert.Equal("Bianchi", luca.Surname);
            Assert.Null(luca.Phone);
            luca.Phone = "3335550000";

            Assert.Equal("3335550000", (await rest.Put(luca.Id, luca)).Phone);
            Assert.Equal("3335550000", (await rest.Get(2)).Phone);
        }

        [Fact]
        public void UrlDispenser_BuildsResourceUrls()
        {
            Assert.Throws<BaseUrlMissingException>(() => UrlDispenser.GetResource("menu"));
            UrlDispenser.SetBaseUrl("http://localhost:5080/api");

            Assert.Equal("http://localhost:5080/api/", UrlDispenser.BaseUrl);
            Assert.Equal("http://localhost:5080/api/menu", UrlDispenser.GetResource("/menu"));
            Assert.Equal("http://localhost:5080/api/menu/1", UrlDispenser.CreateResourceUrl("http://localhost:5080/api", "/menu/1"));
        }
    }
}
