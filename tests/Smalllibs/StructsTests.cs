/*
 * Checks that GroupChain counts how many times each forward group was added to a chain, duplicates
 * included, and gives 0 for a group never added.
 */
using Structs;
using Xunit;

namespace Tests.Smalllibs
{
    public class StructsTests
    {
        [Fact]
        public void GroupChainCountsForwardGroups()
        {
            var chain = new GroupChain("a");
            chain.AddForwardGroup("b");
            chain.AddForwardGroup("b");
            chain.AddForwardGroup("c");
            Assert.Equal(2, chain.GetCount("b"));
            Assert.Equal(1, chain.GetCount("c"));
            Assert.Equal(0, chain.GetCount("d"));
        }
    }
}
