using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NGSolutionGlobals;
using NGStatistics;
using Xunit;

namespace NGApplicationManager.Tests
{
    public class StatisticsTests
    {
        private readonly ApplicationManager manager = TestEnvironment.Manager;

        [Fact]
        public void DefinitionsAreThoseOfTheDefinitionFile()
        {
            XElement definitionFile = XElement.Load(Path.Combine(Paths.ResourceFilePath, "STAT", "STATDataDef.xml"));
            Dictionary<string, StatGroup> groups = new Dictionary<string, StatGroup>();

            Dictionary<string, List<StatDefinitionItem>> definitions = manager.GetAllDefinitions(groups);

            Assert.Equal(definitionFile.Elements("group").Select(g => (string)g.Attribute("id") + "=" + (string)g.Attribute("name")), groups.Values.Select(g => g.ID + "=" + g.Name));
            foreach (XElement group in definitionFile.Elements("group"))
            {
                // no registry value asks for the statistics the firmware does not count
                IEnumerable<string> expected = group.Elements("stat").Where(s => (string)s.Attribute("instrumented") != "false")
                    .Select(s => string.Join("|", s.Attribute("id").Value, s.Attribute("name").Value, s.Attribute("datatype").Value, (string)s.Attribute("reset") == "true", (string)s.Attribute("image")));
                Func<StatDefinitionItem, string> actual = d => string.Join("|", d.ID, d.Name, d.DataType, d.IsResettable, d.ImageID);
                Assert.Equal(expected, definitions[(string)group.Attribute("id")].Select(actual));
                Assert.Equal(expected, manager.GetStatisticsDefinitions((string)group.Attribute("id")).Select(actual));
            }
        }
    }
}
