using Xunit;
public class StaticDataTests { [Fact] public void T() { Assert.True(true); } }
