/*
 * Tests Karas.FindCombinations, which takes eight strings, with the target sum first, coefficients
 * after it and a video bonus last. It returns either the splits of the sum as text lines or a
 * single Russian message saying what is wrong.
 */
using WordSearchAssistant.classes;
using Xunit;

namespace WordSearchAssistant.Tests
{
    public class KarasTests
    {
        [Fact]
        public void FindCombinations_ListsSplitsOfTheSumFewestMultipliersFirst()
        {
            // 100 = 10 × 4 + 15 × 4 = 10 × 10; 1 and 2 of a multiplier are left out (10 × 1 + 15 × 6).
            var result = Karas.FindCombinations(new KarasInput("100", "10", "15", "", "", "", "", ""));

            // 10 x 4 + 15 x 4 uses 8 multipliers, so it comes before 10 x 10 + 15 x 0 with 10; 10
            // x 7 + 15 x 2 is dropped because one multiplier is 2.
            Assert.Equal(new[] { "10 x 4 + 15 x 4", "10 x 10 + 15 x 0" }, result);
        }

        [Fact]
        public void FindCombinations_AddsTheVideoBonusToEachCoefficient()
        {
            var result = Karas.FindCombinations(new KarasInput("100", "10", "", "", "", "", "", "5"));

            // Only 10 is given, yet the result matches the 10-and-15 case, so the bonus of 5 adds
            // 10 + 5 = 15 as a coefficient.
            Assert.Equal(new[] { "10 x 4 + 15 x 4", "10 x 10 + 15 x 0" }, result);
        }

        [Fact]
        public void FindCombinations_SaysWhatIsMissing()
        {
            Assert.Equal(new[] { "Не введена сумма очков" },
                Karas.FindCombinations(new KarasInput("", "10", "15", "", "", "", "", "")));
            Assert.Equal(new[] { "Не введены коэффициенты" },
                Karas.FindCombinations(new KarasInput("100", "", "", "", "", "", "", "5")));
            Assert.Equal(new[] { "Укажите не менее 2 коэффициентов" },
                Karas.FindCombinations(new KarasInput("100", "", "", "10", "", "", "", "")));
            // A coefficient of 0 counts as not given, the one left is too few.
            Assert.Equal(new[] { "Укажите не менее 2 коэффициентов" },
                Karas.FindCombinations(new KarasInput("100", "10", "0", "", "", "", "", "")));
            // 7 is below both coefficients, so no split exists.
            Assert.Equal(new[] { "Нет вариантов для этих множителей" },
                Karas.FindCombinations(new KarasInput("7", "10", "15", "", "", "", "", "")));
        }
    }
}
