/*
 * Tests the quick-settings repository, the JSON-object repository and the home service against
 * SQLite files on disk. Each test builds its own TestSqlite, so every test starts from an empty
 * database and no rows carry over between tests. The checks cover writing, overwriting, reading,
 * filtering and deleting by key.
 */
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Domain.Model;
using DalveLix.Dtos;
using DalveLix.Repository;
using DalveLix.Services.Impl;
using Xunit;

namespace DalveLix.Tests
{
    public class RepositoryTests
    {
        [Fact]
        public async Task QuickRepository_AddsUpdatesReadsAndDeletesByKey()
        {
            var repository = new QuickRepository(new TestSqlite());

            Assert.True(repository.AddOrUpdate(QuickSettingsType.MenuVersion, "v1"));
            // Writing the same key again replaces its value rather than adding a row, which is why
            // the next reads see "v2" and exactly one entry.
            Assert.True(await repository.AddOrUpdateAsync(QuickSettingsType.MenuVersion, "v2"));

            Assert.Equal("v2", (await repository.GetAsync(QuickSettingsType.MenuVersion)).Value);
            Assert.Single(repository.GetAll());
            Assert.True(repository.DeleteByKey(QuickSettingsType.MenuVersion));
            // The second delete of the same key returns false because the first one already
            // removed it.
            Assert.False(repository.DeleteByKey(QuickSettingsType.MenuVersion));
            Assert.Null(repository.Get(QuickSettingsType.MenuVersion));
        }

        [Fact]
        public async Task JsonObjectRepository_FiltersByKeyAndRemoves()
        {
            var repository = new JsonObjectRepository(new TestSqlite());
            var cart = new JsonObjectRepoObj { Key = "CART" };
            cart.SetJson(new[] { "pizza" });
            repository.Add(cart);
            repository.Add(new JsonObjectRepoObj { Key = "HOME", Json = "{}" });

            // Single also fails if the filter returns the HOME row or a duplicate CART row.
            var found = (await repository.FilterByKeyAsync("CART")).Single();

            Assert.Equal(new[] { "pizza" }, found.DeserializeTo<string[]>());
            Assert.True(await repository.RemoveAsync(found.Id));
            Assert.Empty(repository.FilterByKey("CART"));
            Assert.Single(repository.FilterByKey("HOME"));
        }

        [Fact]
        public async Task HomeService_KeepsTheLastSavedHomeLocally()
        {
            // The first constructor argument is null, so this test expects saving and reading the
            // home to work from the local JSON repository alone.
            var service = new HomeService(null, new JsonObjectRepository(new TestSqlite()));
            var home = new HomeDto { Title = "Benvenuti" };

            // With nothing saved yet, reading the home gives null instead of throwing.
            Assert.Null(await service.GetFastHome());
            await service.SaveHomeDto(home);
            await service.SaveHomeDto(new HomeDto { Title = "Menu nuovo" });
            var saved = await service.GetFastHome();

            Assert.Equal("Menu nuovo", saved.Title);
            // EqualAsync compares content: a different title makes it false, while a separate
            // object with the same title makes it true.
            Assert.False(await service.EqualAsync(home, saved));
            Assert.True(await service.EqualAsync(saved, new HomeDto { Title = "Menu nuovo" }));
        }
    }
}
