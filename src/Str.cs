/*
 * Holds string helpers: UTF-8 Base64 conversion and case-insensitive searches of markup text.
 * getSubstring, getInnerString and getOuterString cut out a span between begin and end delimiters.
 * IndexOfAny finds the earliest of several needles, and FindBeginTag builds on it to find an
 * opening tag. FindEndTag calls FindBeginTag repeatedly to track nesting depth, and ExportTags
 * pairs the two to collect each top-level element with its markup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using CMN;

public class Str
{
  #region Base64 encoding
  public static string Base64Encode(string s)
  {
    // A null or empty input gives "" instead of throwing.
    if (s != null && s.Length > 0)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
   }
    else
      return "";
  }

  public static string Base64Decode(string s)
  {
    if (s != null && s.Length > 0)
    {
        // Input that isn't valid Base64 makes FromBase64String throw FormatException, and nothing
        // here catches it.
        return Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
    else
      return "";
  }
  #endregion

  public static string getSubstring(string text, string begin, string end, int startIndex)
  {
    int beginIndex = -1;
    return getSubstring(text, begin, end, startIndex, ref beginIndex);
  }

  /// <summary>
  /// The result includes both delimiters, and pos is set to where it starts. On failure it returns
  /// "" with pos -1. For "a&lt;b&gt;x&lt;/b&gt;" with "&lt;b&gt;" and "&lt;/b&gt;" from 0, it
  /// returns "&lt;b&gt;x&lt;/b&gt;" with pos 1.
  /// </summary>
  public static string getSubstring(string text, string begin, string end, int startIndex, ref int pos)
  {
    string substring = "";
    pos = -1;
    int beginIndex = text.IndexOf(begin, startIndex, StringComparison.OrdinalIgnoreCase);
    if (beginIndex >= 0)
    {
      // The search for end starts after begin, so end text that overlaps begin can't match.
      int endIndex = text.IndexOf(end, beginIndex + begin.Length, StringComparison.OrdinalIgnoreCase);
      if (beginIndex >= 0 && endIndex > beginIndex)
      {
        substring = text.Substring(beginIndex, endIndex + end.Length - beginIndex);
        pos = beginIndex;
      }
    }
    return substring;
  }

  public static string getInnerString(string text, string begin, string end, int startIndex)
  {
    string substring = "";
    int beginIndex = text.IndexOf(begin, startIndex, StringComparison.OrdinalIgnoreCase);
    if (beginIndex >= 0)
    {
      int endIndex = text.IndexOf(end, beginIndex + begin.Length, StringComparison.OrdinalIgnoreCase);
      // The strict comparison treats empty content as not found. For "<b></b>" it returns "", the
      // same result as having no match.
      if (beginIndex >= 0 && endIndex > beginIndex + begin.Length)
      {
        substring = text.Substring(beginIndex + begin.Length, endIndex - beginIndex - begin.Length);
      }
    }
    return substring;
  }

  public static int IndexOfAny(string text, string[] anyOf, int startIndex, ref string result)
  {
    return IndexOfAny(text, anyOf, startIndex, StringComparison.OrdinalIgnoreCase, ref result);
  }

  /// <summary>
  /// Each needle is searched from startIndex and the lowest position wins. On a tie, the needle
  /// listed first wins because of the strict "&lt;". If nothing matches, it returns -1 and leaves
  /// result as it was.
  /// </summary>
  public static int IndexOfAny(string text, string[] anyOf, int startIndex, StringComparison comp, ref string result)
  {
    int index = -1;
    foreach (string a in anyOf)
    {
      int pos = text.IndexOf(a, startIndex, comp);
      if (pos >= 0 && (pos < index || index < 0))
      {
        index = pos;
        result = a;
      }
    }
    return index;
  }

  public static int IndexOfAny(string text, string[] anyOf, int startIndex, StringComparison comp)
  {
    string s = "";
    return IndexOfAny(text, anyOf, startIndex, comp, ref s);
  }

  public static int LastIndexOfAny(string text, string[] anyOf, int startIndex)
  {
    return LastIndexOfAny(text, anyOf, startIndex, StringComparison.OrdinalIgnoreCase);
  }

  public static int LastIndexOfAny(string text, string[] anyOf, int startIndex, StringComparison comp)
  {
    int index = -1;
    foreach (string a in anyOf)
    {
      int pos = text.LastIndexOf(a, startIndex, comp);
      // Searches backwards from startIndex and returns the rightmost match among all needles, or
      // -1.
      if (pos >= 0 && pos > index)
      {
        index = pos;
      }
    }
    return index;
  }

  /// <summary>
  /// First finds middle, then the nearest begin at or before it, then the first end after it, and
  /// returns the span with both delimiters.
  /// </summary>
  public static string getOuterString(string html, string begin, string end, string middle, int index)
  {
    string substring = "";
    int mid = html.IndexOf(middle, index, StringComparison.OrdinalIgnoreCase);
    if (mid >= 0)
    {
      // find the beginning before mid
      int beginIndex = html.LastIndexOf(begin, mid, StringComparison.OrdinalIgnoreCase);
      int endIndex = html.IndexOf(end, mid + middle.Length, StringComparison.OrdinalIgnoreCase);
      if (beginIndex >= 0 && endIndex > beginIndex)
      {
        substring = html.Substring(beginIndex, endIndex - beginIndex + end.Length);
      }
    }
    return substring;
  }

  public static int FindBeginTag(string text, string tagName, int startIndex)
  {
    string begTag = "";
    return FindBeginTag(text, tagName, startIndex, ref begTag);
  }

  public static int FindBeginTag(string text, string tagName, int startIndex, ref string beg)
  {
    // Only "<tag " (with attributes) and "<tag>" count as openings. A tag name followed by a
    // newline or "/" is not matched.
    string begTag1 = "<" + tagName + " ";
    string begTag2 = "<" + tagName + ">";
    return IndexOfAny(text, new string[2] { begTag1, begTag2 }, startIndex, ref beg);
  }

  public static int FindEndTag(string text, string tagName, int startIndex)
  {
    string endTag = "";
    return FindEndTag(text, tagName, startIndex, ref endTag);
  }

  /// <summary>
  /// level counts inner openings that are still open. For "&lt;a&gt;&lt;a&gt;&lt;/a&gt;&lt;/a&gt;"
  /// from index 3: the opening at 3 comes before the close at 6, so level becomes 1. The close at 6
  /// brings level back to 0. The close at 10 is then returned.
  /// </summary>
  public static int FindEndTag(string text, string tagName, int startIndex, ref string end)
  {
    end = "</" + tagName + ">";
    int level = 0;
    int beg = startIndex;
    while (beg >= 0)
    {
      string bgtag = "";
      int b = FindBeginTag(text, tagName, beg, ref bgtag);
      int bs = bgtag.Length;
      int n = text.IndexOf(end, beg, StringComparison.OrdinalIgnoreCase);
      if (n < 0)
      { // no more ending tags, but some begin tags may exist
        // An unclosed element, or input with no close tag at all, gives -1.
        return -1; // no fully closed tags
      }
      else if (n < b || b < 0)
      {
        if (level == 0)
        { // we've found the ending tag
          return n;
        }
        else
        { // continue searching for the ending tag
          level--;
          beg = n + end.Length;
        }
      }
      else
      { // a beginning tag was found, need to close it 
        level++;
        beg = b + bs;
      }
    }
    return -1;
  }

  /// <summary>
  /// Collects each top-level element in order, and nested ones stay inside their parent's string.
  /// Collection stops at the first element that has no matching close.
  /// </summary>
  public static List<string> ExportTags(string text, string tagName, int startIndex)
  {
    List<string> result = new List<string>();
    int beg = startIndex;
    while (beg >= 0)
    {
      string bs = "";
      beg = FindBeginTag(text, tagName, beg, ref bs);
      string es = "";
      // When no opening is left, beg is -1 and bs is "", so FindEndTag skips its loop and returns
      // -1, which ends the loop.
      int end = FindEndTag(text, tagName, beg + bs.Length, ref es);
      if (end > beg)
      {
        string s = text.Substring(beg, end + es.Length - beg);
        result.Add(s);
        beg = end + es.Length;
      }
      else
      {
        beg = -1;
      }
    }
    return result;
  }

}
