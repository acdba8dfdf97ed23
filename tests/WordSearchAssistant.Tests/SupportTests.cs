/*
 * Checks that GetEndsGraal joins endings with Environment.NewLine and gives an empty string for
 * none, and that EndsToList splits them back, dropping empty and blank lines.
 */
using System;
using System.Collections.Generic;
using WordSearchAssistant.classes;
using Xunit;

namespace WordSearchAssistant.Tests
{
    public class SupportTests
    {
        [Fact]
        public void EndsGraal_ListBecomesOneEndingALineAndBack()
        {
            Assert.Equal("ать" + Environment.NewLine + "ить", Support.GetEndsGraal(new List<string> { "ать", "ить" }));
            Assert.Equal("", Support.GetEndsGraal(new List<string>()));
            Assert.Equal(new[] { "ать", "ить" }, Support.EndsToList("ать\r\n\r\n \r\nить\r\n"));
        }
    }
}
