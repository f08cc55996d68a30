/*
 * Checks that BuildFromGCCompressedFormat turns a compressed GC-IRL line into a sendir code,
 * expanding letters into repeated pairs. It also checks that malformed lines throw
 * UnrecognizedCodeFormatException.
 */
using gc_commons;
using Xunit;

namespace gc_commons.Tests
{
    public class CodeFactoryTests
    {
        [Fact]
        public void LettersRepeatTheWrittenPairs()
        {
            // Letters name the pairs in the order they were written, with A being 341,170. After
            // 22,63 the letters BBC add 21,20, then 21,20, then 22,63. The text before GC-IRL and
            // the trailing whitespace are dropped.
            var code = CodeFactory.BuildFromGCCompressedFormat("junk GC-IRL,38000,341,170,21,20,22,63BBC,21,758 \r\n");
            Assert.Equal("sendir,1:1,1,38000,1,1,341,170,21,20,22,63,21,20,21,20,22,63,21,758", code.ToStringGC());
        }

        [Theory]
        [InlineData("sendir,1:1,1,38000,1,1,341,170")]
        [InlineData("GC-IRL,38000,341,170,21")]
        [InlineData("GC-IRL,38000,341,170,21,20D")]
        [InlineData("GC-IRL,38000,341A,170")]
        [InlineData("GC-IRL,38000,341,170,,20")]
        [InlineData("GC-IRE,38k,341,170")]
        public void BadInputThrows(string text)
        {
            Assert.Throws<UnrecognizedCodeFormatException>(() => CodeFactory.BuildFromGCCompressedFormat(text));
        }
    }
}
