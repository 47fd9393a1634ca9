/*
 * Pins the behaviour of the DravaRel helpers through examples: quoted-printable and header
 * decoding, control-code glyphs, binary search on IList, joining non-empty strings and loading
 * JSON. Each expected value shows one rule of the helper it calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ELTADEX.DravaRel;
using ELTADEX.DravaRel.Text.Json;

namespace ELTADEX.Tests;

public class DravaRelTests
{
    [Fact]
    public void FromQuotedPrintableDecodesEscapesSoftBreaksAndLineEnds()
    {
        // "=3D" becomes "=", "=\r\n" is a soft break that joins "b" and "c", and the bare "\r\n"
        // becomes Environment.NewLine.
        var text = Encoding.ASCII.GetString(ConvertEx.FromQuotedPrintable("a=3Db=\r\nc\r\nd"));
        Assert.Equal("a=bc" + Environment.NewLine + "d", text);
    }

    [Fact]
    public void FromQuotedPrintableKeepsAnEqualsSignThatStartsNoHexEscape()
    {
        Assert.Equal("=ZZ", Encoding.ASCII.GetString(ConvertEx.FromQuotedPrintable("=ZZ")));
    }

    [Fact]
    public void FromHeaderValueDecodesAnEncodedWord()
    {
        Assert.Equal("Grüße", ConvertEx.FromHeaderValue("=?utf-8?B?R3LDvMOfZQ==?="));
    }

    [Fact]
    public void ToReadableShowsGlyphsForControlCodes()
    {
        Assert.Equal("·", ConvertEx.ToReadable(0));
        Assert.Equal("♠", ConvertEx.ToReadable(6));
        Assert.Equal("␊", ConvertEx.ToReadable(10));
        Assert.Equal("A", ConvertEx.ToReadable((byte)'A'));
        // A byte outside the shown range, such as 200, gets the same dot as 0.
        Assert.Equal("·", ConvertEx.ToReadable(200));
    }

    [Fact]
    public void BinarySearchFindsAnItemOrTheComplementOfItsInsertionPoint()
    {
        IList<int> list = new List<int> { 1, 3, 5 };
        Assert.Equal(1, list.BinarySearch(3));
        Assert.Equal(~2, list.BinarySearch(4));
        // A zero-length range starting at 1 can only give insertion point 1, whatever the value.
        Assert.Equal(~1, list.BinarySearch(1, 0, 9));
    }

    [Fact]
    public void BinarySearchRejectsABadListOrRange()
    {
        IList<int> list = new List<int> { 1, 3, 5 };
        Assert.Throws<ArgumentNullException>(() => ((IList<int>)null).BinarySearch(1));
        Assert.Equal("length", Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(0, -1, 1)).ParamName);
        // Index 2 with length 2 runs past the three items, which gives an ArgumentException.
        Assert.Throws<ArgumentException>(() => list.BinarySearch(2, 2, 1));
    }

    [Fact]
    public void JoinNonEmptySkipsNullAndEmptyStrings()
    {
        // Only null and "" are skipped; a single space counts as non-empty.
        Assert.Equal("a, ,b", StringEx.JoinNonEmpty(",", "a", null, "", " ", "b"));
        // The range starts at index 1, and a count past the end stops at the end of the array.
        Assert.Equal("b,c", StringEx.JoinNonEmpty(",", new[] { "a", "b", "", "c" }, 1, 9));
    }

    [Fact]
    public void LoadFromJsonFillsADictionaryOrAHashtable()
    {
        const string json = "{\"name\":\"cam\",\"level\":12.5,\"counts\":[7,0]}";
        var dictionary = new Dictionary<string, object>();
        dictionary.LoadFromJson(json);
        var table = new Hashtable();
        table.LoadFromJson(json);

        Assert.Equal("cam", dictionary["name"]);
        Assert.Equal(12.5m, dictionary["level"]);
        // Arrays come back as lists of decimals, in either kind of dictionary.
        Assert.Equal(new object[] { 7m, 0m }, (IList)table["counts"]);
    }
}
