using System.Linq;
using RalsaZo.Business;
using RalsaZo.Models.Common;
using Xunit;

namespace RalsaZo.Tests.Business
{
    public class PdvTableStructureBusinessTests
    {
        [Fact]
        public void ListTableStructureNamesEachTableOnceWithItsColumns()
        {
            var tables = new PdvTableStructureBusiness(InstallAttributes.CreateFake(0, ""), null).ListTableStructure();

            Assert.Equal(52, tables.Select(t => t.Name).Distinct().Count());
            var pdv = tables.First();
            Assert.Equal("Companies", pdv.Name);
            Assert.Equal("ID", pdv.ColumnDefitions[0].Name);
            Assert.Equal("TEXT PRIMARY KEY NOT NULL", pdv.ColumnDefitions[0].FullType);
            Assert.Equal("INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL", tables.Single(t => t.Name == "SubCategories").ColumnDefitions[0].FullType);
        }
    }
}
