/*
 * Checks the data rules that pages rely on. It covers how CompanyData merges and filters default,
 * agent and user companies, how section descriptions read and how the tick state cycles, and how
 * checklist items are grouped into categories. Only the grouping test starts the app.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GaldeVia.Data;
using GaldeVia.Extensions;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Xunit;

namespace GaldeVia.Tests
{
    /// <summary>
    /// The rules of the app's own data types that its pages rest on.
    /// </summary>
    public class RuleTests : AppTest
    {
        [Fact]
        public void CompanyDataMergesDefaultAgentAndUserCompanies()
        {
            var data = new CompanyData();
            data.LoadDefaultCompanies(new List<ServiceProvider>
            {
                new ServiceProvider { ID = 1, Name = "Default Power", CompanyType = CompanyType.Power, Email = "a@x" },
                new ServiceProvider { ID = 2, Name = "Default Gas", CompanyType = CompanyType.Gas },
            });
            // The agent list's ID 2 replaces the default company with the same ID. The user
            // company with ID -1 is added after them.
            data.InitializeData(new List<ServiceProvider> { new ServiceProvider { ID = 2, Name = "Agent Gas", CompanyType = CompanyType.Gas } },
                new List<ServiceProvider> { new ServiceProvider { ID = -1, Name = "My Removalist", CompanyType = CompanyType.Removalist } });

            // The replacing agent entry takes the default's position, and user companies come
            // last.
            Assert.Equal(new[] { "Default Power", "Agent Gas", "My Removalist" }, data.companyData.Select(c => c.Name));
            Assert.Equal("Agent Gas", data.GetCompanies(CompanyType.Gas).Single().Name);
            // A list of types returns companies of any of those types, here one Gas and one Power.
            Assert.Equal(2, data.GetCompanies(new List<CompanyType> { CompanyType.Gas, CompanyType.Power }).Count);
            // The moving companies here are the user's removalist only.
            Assert.Equal("My Removalist", data.GetMovingCompanies().Single().Name);
            // Looks a company up by email and name together.
            Assert.Single(data.GetCompanies("a@x", "Default Power"));

            // A null agent list is accepted, and the three entries remain.
            data.InitializeData(null, new List<ServiceProvider>());
            Assert.Equal(3, data.companyData.Count);
        }

        [Fact]
        public void DescriptionsAndTickCycle()
        {
            Assert.Equal("Prepare Property", ProgramSection.Prepare.GetDescription());
            Assert.Equal("Disconnections", ProgramSection.Disconnections.GetDescription());
            // Each call to Next moves one step around the cycle No, Yes, NA and back to No.
            Assert.Equal(Tristate.Yes, Tristate.No.Next());
            Assert.Equal(Tristate.NA, Tristate.Yes.Next());
            Assert.Equal(Tristate.No, Tristate.NA.Next());
        }

        [Fact]
        public async Task ChecklistIsGroupedIntoCategoriesInCategoryOrder()
        {
            // The app is started and reaches its first page before the generation runs.
            Start();
            await Shows<Views.EnterPhoneNumberPage>();
            var data = new CompanyData();
            On(() => data.GenerateCleaningListData(new List<ChecklistModel>
            {
                new ChecklistModel { Id = 1, Category = "Kitchen", Description = "Oven" },
                new ChecklistModel { Id = 2, Category = "General", Description = "Walls" },
                new ChecklistModel { Id = 3, Category = "Kitchen", Description = "Sink" },
            }));

            // Categories follow CleaningCategory order, so General comes first even though a
            // kitchen item is listed first.
            Assert.Equal(new[] { CleaningCategory.General, CleaningCategory.Kitchen }, data.cleaningCategories.Select(c => c.Category));
            // Within a category, items keep their input order.
            Assert.Equal(new[] { "Oven", "Sink" }, data.cleaningCategories[1].CleaningItems.Select(i => i.Description));
            // Every generated item starts unticked.
            Assert.All(data.cleaningCategories.SelectMany(c => c.CleaningItems), i => Assert.Equal(Tristate.No, i.Complete));
        }
    }
}
