using System.IO;
using System.Linq;
using GameCore.Data;
using Xunit;

namespace Game.Tests
{
    public class BuildTests
    {
        [Fact]
        public void SavedCompanyReadsBackWithStaffCalendarAndQueue()
        {
            using var h = new Harness();
            var company = Harness.BaseCompany();
            for (int i = 0; i < 7; i++) company.MyCalendar.nextDay();
            company.EventQueItems.Add(new EventQueItem { EventName = "ChatAll01", NpcGuid = company.Npcs.Keys.First() });
            var file = new FileInfo(h.Path("Save.bin"));
            company.WriteTo(file);

            var read = XNodeSelalizer.ReadFrom<Company>(file);
            Assert.Equal(company.Npcs.Values.Select(n => n.Name).OrderBy(n => n), read.Npcs.Values.Select(n => n.Name).OrderBy(n => n));
            Assert.Equal(company.MyCalendar.calendarValue(), read.MyCalendar.calendarValue());
            Assert.Equal(2, read.MyCalendar.WeekOfMonth);
            Assert.Equal("ChatAll01", Assert.Single(read.EventQueItems).EventName);
            Assert.Equal(company.Npcs.Keys.First(), read.EventQueItems[0].NpcGuid);
        }
    }
}
