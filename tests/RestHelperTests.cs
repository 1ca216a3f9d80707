using System;
using System.Collections.Generic;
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
        private readonly ApiFixture _api;

        public RestHelperTests(ApiFixture api)
        {
            _api = api;
        }

        [Fact]
        public async Task Rest_GetsAndPutsWithTheBearerTokenAndFailsWithTheStatusCode()
        {
            var token = await new UserResource(new CommonSettings(), CrossConnectivity.Current, new ApplicationCache())
                .GetToken("luca.bianchi@example.com", "panino123");
            var rest = new Rest<ClientUserDto>(Environment.GetEnvironmentVariable("DALVELIX_API_URL") + "clientuser/");

            // Without a token the server answers 401. It surfaces as ServerFailedException
            // carrying the status code.
            var failed = await Assert.ThrowsAsync<ServerFailedException>(() => rest.Get(2));
            Assert.Equal(HttpStatusCode.Unauthorized, failed.ResponseStatusCode);
            var luca = await rest.AddBearerToken(token).Get(2);
            Assert.Equal("Bianchi", luca.Surname);
            Assert.Null(luca.Phone);
            luca.Phone = "3335550000";

            // Put and the following Get reuse the same instance, so the added token stays on it.
            Assert.Equal("3335550000", (await rest.Put(luca.Id, luca)).Phone);
            Assert.Equal("3335550000", (await rest.Get(2)).Phone);
        }

        [Fact]
        public async Task Rest_GetWithQuerySendsTheValuesEncoded()
        {
            await new UserResource(new CommonSettings(), CrossConnectivity.Current, new ApplicationCache())
                .Register(new ClientUserDto { Name = "Ugo", Surname = "Gialli", Phone = "3330001111", Mail = "ugo+cena@example.com", Password = "ugo123" });
            var rest = new Rest<ClientUserDto>(Environment.GetEnvironmentVariable("DALVELIX_API_URL") + "clientuser/requestresetpassword");

            // The "+" in the value must be percent-encoded; otherwise it is read as a space. The
            // server log proves it arrived intact.
            await rest.Get(new Dictionary<string, string> { { "email", "ugo+cena@example.com" } });

            await Wait.Until(() => _api.Output.Contains("Reset password richiesto per ugo+cena@example.com"));
        }

        [Fact]
        public void UrlDispenser_BuildsResourceUrls()
        {
            // Must run before SetBaseUrl, since the base URL is held statically.
            Assert.Throws<BaseUrlMissingException>(() => UrlDispenser.GetResource("menu"));
            UrlDispenser.SetBaseUrl("http://localhost:5080/api");

            // A trailing slash is appended to the base URL, and a leading slash on the resource is
            // not doubled.
            Assert.Equal("http://localhost:5080/api/", UrlDispenser.BaseUrl);
            Assert.Equal("http://localhost:5080/api/menu", UrlDispenser.GetResource("/menu"));
            Assert.Equal("http://localhost:5080/api/menu/1", UrlDispenser.CreateResourceUrl("http://localhost:5080/api", "/menu/1"));
        }
    }
}
