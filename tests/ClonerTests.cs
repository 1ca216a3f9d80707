/*
 * Exercises the Cloner library. Clone and Clone(dest) deep-copy an object graph, Map<T> copies
 * matching properties into a new object of another type, and PclMapper applies maps registered per
 * pair of source and destination types. The nested classes only give the tests shapes to copy:
 * nested objects, lists, dictionaries, arrays, a stack, inheritance, collection subclasses, a
 * property whose type differs and a getter-only property.
 */
using System;
using System.Collections.Generic;
using Cloner;
using Cloner.SimpleMapper;
using Xunit;

namespace DalveLix.Tests
{
    public class ClonerTests
    {
        public class Address
        {
            public string Street { get; set; }
        }

        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
            public Address Home { get; set; }
            public List<Address> Others { get; set; }
            public Dictionary<string, Address> ByKey { get; set; }
            public int[] Numbers { get; set; }
            public Stack<string> History { get; set; }
        }

        /// <summary>
        /// Age is a string here but an int on Person, so Map leaves it null, while the map
        /// registered with PclMapper converts it explicitly.
        /// </summary>
        public class PersonView
        {
            public string Name { get; set; }
            public string Age { get; set; }
        }

        public class Office : Address
        {
            public string Floor { get; set; }
        }

        /// <summary>
        /// Subclasses of List and Dictionary check that the clone rebuilds the derived collection
        /// and each of its items, not just a base collection.
        /// </summary>
        public class Team : List<Address>
        {
        }

        public class Contacts : Dictionary<string, Address>
        {
        }

        public class Employee : Person
        {
            public string Role { get; set; }
            public Office Desk { get; set; }
            public Address[] Sites { get; set; }
            public Team Team { get; set; }
            public Contacts Contacts { get; set; }
        }

        public class EmployeeView : PersonView
        {
            /// <summary>
            /// Getter-only, so Map has to skip it and the value stays "ospite" whatever Role the
            /// source holds.
            /// </summary>
            public string Role => "ospite";
        }

        /// <summary>
        /// Builds new objects on every call, so the tests cannot affect one another through the
        /// sample.
        /// </summary>
        private static Person Sample()
        {
            // A Stack enumerates from the top, so ToArray gives "second", "first". The clone must
            // keep that order, which pushing the enumerated items into a new stack would reverse.
            var history = new Stack<string>();
            history.Push("first");
            history.Push("second");
            return new Person
            {
                Name = "Mario",
                Age = 40,
                Home = new Address { Street = "Via Roma 1" },
                Others = new List<Address> { new Address { Street = "Via Po 2" } },
                ByKey = new Dictionary<string, Address> { { "work", new Address { Street = "Via Dante 3" } } },
                Numbers = new[] { 1, 2 },
                History = history
            };
        }

        [Fact]
        public void Clone_CopiesTheWholeGraphIntoNewObjects()
        {
            var origin = Sample();

            var clone = origin.Clone();

            Assert.Equal("Mario", clone.Name);
            Assert.Equal(40, clone.Age);
            // NotSame on each nested reference is what proves a deep copy; a shallow copy would
            // share these instances and still pass the value checks.
            Assert.NotSame(origin.Home, clone.Home);
            Assert.Equal("Via Roma 1", clone.Home.Street);
            Assert.NotSame(origin.Others[0], clone.Others[0]);
            Assert.Equal("Via Po 2", clone.Others[0].Street);
            Assert.NotSame(origin.ByKey["work"], clone.ByKey["work"]);
            Assert.Equal(new[] { 1, 2 }, clone.Numbers);
            Assert.Equal(new[] { "second", "first" }, clone.History.ToArray());
        }

        [Fact]
        public void CloneInto_FillsTheGivenObject()
        {
            var dest = new Person();

            // dest.Home starts null, so filling the given instance must also create its nested
            // objects.
            Sample().Clone(dest);

            Assert.Equal("Via Roma 1", dest.Home.Street);
        }

        [Fact]
        public void Clone_CopiesInheritedPropertiesAndDerivedClassesIntoNewObjects()
        {
            var origin = new Employee
            {
                Name = "Mario",
                Desk = new Office { Street = "Via Roma 1", Floor = "2" },
                Sites = new Address[] { new Office { Floor = "3" } },
                Team = new Team { new Address { Street = "Via Po 2" } },
                Contacts = new Contacts { { "casa", new Address() } }
            };

            var clone = origin.Clone();

            Assert.Equal("Mario", clone.Name);
            Assert.NotSame(origin.Desk, clone.Desk);
            Assert.Equal("2", clone.Desk.Floor);
            Assert.NotSame(origin.Sites[0], clone.Sites[0]);
            // IsType checks the exact type, so the array element must be cloned as an Office (its
            // runtime type), not as the declared Address.
            Assert.Equal("3", Assert.IsType<Office>(clone.Sites[0]).Floor);
            Assert.NotSame(origin.Team, clone.Team);
            Assert.NotSame(origin.Team[0], clone.Team[0]);
            Assert.NotSame(origin.Contacts["casa"], clone.Contacts["casa"]);
        }

        [Fact]
        public void Map_ReadsAndWritesInheritedPropertiesAndSkipsThoseWithoutSetter()
        {
            // Name is declared on the base classes on both sides, so Map has to read and write
            // inherited properties.
            var view = new Employee { Name = "Mario", Role = "cuoco" }.Map<EmployeeView>();

            Assert.Equal("Mario", view.Name);
            Assert.Equal("ospite", view.Role);
        }

        [Fact]
        public void Map_CopiesOnlyPropertiesWithSameNameAndType()
        {
            var view = Sample().Map<PersonView>();

            Assert.Equal("Mario", view.Name);
            Assert.Null(view.Age);
        }

        [Fact]
        public void PclMapper_UsesItsMapsAndRefusesASecondMapForTheSameTypes()
        {
            var mapper = new PclMapper();
            mapper.AddMap<Person, PersonView>((source, dest) =>
            {
                // The ?? covers both calls below: the one that asks the mapper to create the
                // result and the one that passes an instance to fill.
                dest = dest ?? new PersonView();
                dest.Name = source.Name.ToUpper();
                dest.Age = source.Age.ToString();
                return dest;
            });

            var created = mapper.Map<PersonView>(Sample());
            var filled = new PersonView();
            mapper.Map(Sample(), filled);

            Assert.Equal("MARIO", created.Name);
            Assert.Equal("40", filled.Age);
            // Assert.Throws matches the exact type, so a second map for the same pair must throw
            // Exception itself, not a subclass.
            Assert.Throws<Exception>(() => mapper.AddMap<Person, PersonView>((source, dest) => dest));
        }
    }
}
