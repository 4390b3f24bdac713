using System.Collections;
using Xunit;

public class JsonTests {
	[Fact]
	public void DecodesNestedDocumentAndEncodesItBack() {
		string text = "{\"name\":\"a\\\"b\\\\c\\/d\\n\\u4e2d\", \"list\":[1, -2.5, 3e2, true, false, null, {}], \"deep\":{\"x\":[]}}";
		Hashtable doc = JSON.JsonDecode(text) as Hashtable;
		Assert.Equal("a\"b\\c/d\n中", doc["name"]);
		ArrayList list = (ArrayList)doc["list"];
		Assert.Equal(new object[] { 1.0, -2.5, 300.0, true, false, null }, list.GetRange(0, 6).ToArray());
		Assert.IsType<Hashtable>(list[6]);
		Assert.Empty((ArrayList)((Hashtable)doc["deep"])["x"]);

		Hashtable again = (Hashtable)JSON.JsonDecode(JSON.JsonEncode(doc));
		Assert.Equal(doc["name"], again["name"]);
		Assert.Equal("[1,-2.5,300,true,false,null,{}]", JSON.JsonEncode(again["list"]));
		Assert.Equal("{\"x\":[]}", JSON.JsonEncode(again["deep"]));
		Assert.Equal("[0.1,2,\"t\\tx\"]", JSON.JsonEncode(new ArrayList { 0.1f, 2, "t\tx" }));
		Assert.Null(JSON.JsonDecode("{\"a\":1,}"));
		Assert.Null(JSON.JsonDecode("[1] 2"));
	}

	[Fact]
	public void HashTableWrapperConvertsJsonValues() {
		Hashtable t = (Hashtable)JSON.JsonDecode("{\"f\":1.5,\"i\":3,\"s\":\"x\",\"n\":null}");
		MyUtility.HashTableWrapper w = new MyUtility.HashTableWrapper(t);
		Assert.Equal(1.5f, w.GetValue<float>("f", 0));
		Assert.Equal(3, w.GetValue<int>("i", 0));
		Assert.Equal("x", w.GetValue("s", string.Empty));
		Assert.Equal(7, w.GetValue<int>("missing", 7));
		Assert.Equal("d", w.GetValue("n", "d"));
		t["version"] = MyUtility.stringToVersion("1.2");
		Assert.Equal(1002000, w.GetValue<int>("version", 0));
		Assert.True(MyUtility.stringToVersion("1.10") > MyUtility.stringToVersion("1.9"));
	}
}
