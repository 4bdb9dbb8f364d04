/*
 * Static text helpers for scraping: extracting or deleting the text between pairs of marker
 * strings, pulling a date out of free text, comparing strings word by word, flattening whitespace,
 * and reading or writing whole text files. The marker methods share ParseForWord, which passes -1
 * through, so a failed search ends the chain without an exception.
 */
using System;
using System.Collections;
using System.IO;

public class StringParser
{
    /// <summary>
    /// Returns the 1-based month number for an exact, case-sensitive match in Months, or -1.
    /// </summary>
    private static int FindMonthIndex(string Month)
    {
        int i = 0;
        foreach (string str in Months)
        {
            if (Month == str)
            {
                return i + 1;
            }
            i++;
        }
        return -1;
    }
    private static int FindLongMonthIndex(string Month)
    {
        int i = 0;
        foreach (string str in LongMonths)
        {
            if (Month == str)
            {
                return i + 1;
            }
            i++;
        }
        return -1;
    }
    public static string ReplaceSingleQuot(string source)
    {
        return source.Replace("'", "\\'");
    }
    /// <summary>
    /// True when every word of Word2 appears somewhere in Word1, ignoring case and the listed
    /// punctuation. Order and extra words in Word1 do not matter, so the test is not symmetric, and
    /// a Word2 with no words gives true. Example: "The Big-Cat" and "cat big" match.
    /// </summary>
    public static bool StringEqualsWordByWord(string Word1, string Word2)
    {
        string[] separators = new string[] { " ", ".", ",", "'", "\"", "-" };
        string lower1 = Word1.ToLower();
        string lower2 = Word2.ToLower();
        string[] words1 = lower1.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        string[] words2 = lower2.Split(separators, StringSplitOptions.RemoveEmptyEntries);
        bool allFound = true;
        foreach (string word in words2)
        {
            if (Array.IndexOf(words1, word) == -1)
            {
                allFound = false;
            }
        }

        return allFound;
    }
    /// <summary>
    /// The month is the first part naming a short or long month, the day is the first integer below
    /// 50, and the year is the first integer above 1000. If no part passes a numeric test, the last
    /// integer parsed is used. Example: parts "Mar", "5" and a four-digit year give month 3 and day
    /// 5. No month name, or values that DateTime rejects, return DateTime.Now.
    /// </summary>
    public static DateTime GetDateFromReuDataString(string DateStr)
    {
        try
        {
            char[] separators = new char[] { ' ', '\\', '"', ',' };
            string[] parts = DateStr.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            int month = 0;
            int index = 0;
            while (index < parts.Length)
            {
                month = FindMonthIndex(parts[index]);
                if (month == -1)
                {
                    month = FindLongMonthIndex(parts[index]);
                }
                if (month != -1)
                {
                    break;
                }
                index++;
            }
            int day = 0;
            int dayIndex = 0;
            while (dayIndex < parts.Length)
            {
                try
                {
                    day = int.Parse(parts[dayIndex]);
                    if (day < 50)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
                dayIndex++;
            }
            int year = 0;
            for (int i = 0; i < parts.Length; i++)
            {
                try
                {
                    year = int.Parse(parts[i]);
                    if (year > 1000)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (month != -1)
            {
                return new DateTime(year, month, day);
            }
            return DateTime.Now;
        }
        catch (Exception)
        {
            return DateTime.Now;
        }
    }
    public static ArrayList ReturnBetweenTags(string Left, string Right, string source)
    {
        return ReturnBetweenTags(Left, Right, source, 0);
    }
    /// <summary>
    /// Rejoins the words with single spaces and drops the trailing one, which collapses runs of
    /// spaces and removes the punctuation GetWordsOnly splits on. No words give an empty string.
    /// </summary>
    public static string ClearSpaces(string Str)
    {
        string[] words = GetWordsOnly(Str);
        string result = "";
        foreach (string word in words)
        {
            result = result + word + " ";
        }
        if (result.Length > 1)
        {
            result = result.Remove(result.Length - 1, 1);
        }
        return result;
    }
    /// <summary>
    /// Removes the "&amp;#174;" sequence first so it does not survive as a word, then splits on
    /// spaces and common punctuation; hyphens and apostrophes stay inside words.
    /// </summary>
    public static string[] GetWordsOnly(string Str)
    {
        string[] splitter = new string[] { "&#174;" };
        Str = ClearOccurences(Str, splitter);
        string[] separator = new string[] { " ", ".", ",", ";", ":", "!", "?", "@", "#", "%", "$", "+" };
        return Str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
    }
    public static ArrayList ReturnBetweenTags(string Left, string Right, string source, int StartIndex)
    {
        return ReturnBetweenTags(Left, Right, source, StartIndex, source.Length);
    }
    /// <summary>
    /// Collects the text between each Left marker and the next Right found from that marker,
    /// searching from StartIndex. The next search starts at that Right, and a pair is kept only if
    /// its Right lies before EndIndex. Example: "[a][b]" with "[" and "]" gives "a" and "b". When
    /// Right is found at the same place as Left, nothing is taken and the scan moves on one
    /// character.
    /// </summary>
    public static ArrayList ReturnBetweenTags(string Left, string Right, string source, int StartIndex, int EndIndex)
    {
        int lastIndex = StartIndex;
        ArrayList list = new ArrayList();
        while (lastIndex < EndIndex)
        {
            int leftIndex = ParseForWord(Left, source, lastIndex);
            int rightIndex = 0;
            if (leftIndex != -1)
            {
                rightIndex = ParseForWord(Right, source, leftIndex);
            }
            if ((leftIndex == -1) || (rightIndex == -1))
            {
                return list;
            }
            if (leftIndex < rightIndex)
            {
                char[] dst = new char[(rightIndex - leftIndex) - Left.Length];
                source.CopyTo(leftIndex + Left.Length, dst, 0, (rightIndex - leftIndex) - Left.Length);
                lastIndex = rightIndex;
                if (lastIndex < EndIndex)
                {
                    list.Add(new string(dst));
                }
            }
            else
            {
                lastIndex++;
            }
        }
        return list;
    }
    /// <summary>
    /// Same extraction for the first pair only; returns null when either marker is missing or Right
    /// does not come after Left.
    /// </summary>
    public static string ReturnBetweenFirstTags(string Left, string Right, string source, int StartIndex)
    {
        int leftIndex = ParseForWord(Left, source, StartIndex);
        int rightIndex = 0;
        if (leftIndex != -1)
        {
            rightIndex = ParseForWord(Right, source, leftIndex);
        }
        if ((leftIndex == -1) || (rightIndex == -1))
        {
            return null;
        }
        if (leftIndex >= rightIndex)
        {
            return null;
        }
        char[] dst = new char[(rightIndex - leftIndex) - Left.Length];
        source.CopyTo(leftIndex + Left.Length, dst, 0, (rightIndex - leftIndex) - Left.Length);
        return new string(dst);
    }
    /// <summary>
    /// Wraps IndexOf so that a Start of -1, or one at or past the end, returns -1 instead of
    /// throwing.
    /// </summary>
    public static int ParseForWord(string word, string Src, int Start)
    {
        if (Start == -1)
        {
            return -1;
        }
        if (Start < Src.Length)
        {
            return Src.IndexOf(word, Start);
        }
        return -1;
    }
    /// <summary>
    /// Like ParseForWord, but returns the index just after the match.
    /// </summary>
    public static int ParseForWordEnd(string word, string Src, int Start)
    {
        if (Start == -1)
        {
            return -1;
        }
        if (Start < Src.Length)
        {
            int index = Src.IndexOf(word, Start);
            if (index == -1)
            {
                return -1;
            }
            return index + word.Length;
        }
        return -1;
    }
    /// <summary>
    /// Removes every occurrence of the given strings by splitting on them and concatenating the
    /// pieces.
    /// </summary>
    public static string ClearOccurences(string Source, string[] SplitStrs)
    {
        string[] parts = Source.Split(SplitStrs, StringSplitOptions.RemoveEmptyEntries);
        string result = "";
        foreach (string part in parts)
        {
            result = result + part;
        }
        return result;
    }
    /// <summary>
    /// Only flattens lines: each non-empty line is followed by one space, so any text result ends
    /// with a space. Markup is left in place.
    /// </summary>
    public static string ClearHTML(string html)
    {
        string[] separator = new string[] { "\n", "\r" };
        string[] lines = html.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        string result = "";
        foreach (string line in lines)
        {
            result = result + line + " ";
        }
        return result;
    }
    /// <summary>
    /// FileShare.ReadWrite lets the file be read while another process has it open for writing.
    /// </summary>
    public static string OpenTextFile(string FileName)
    {
        FileStream s = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        StreamReader reader = new StreamReader(s);
        string text = reader.ReadToEnd();
        reader.Close();
        return text;
    }
    /// <summary>
    /// FileMode.Create replaces any existing content. The catch rethrows the same exception, so
    /// callers see it unchanged.
    /// </summary>
    public static void SaveTextFile(string FileName, string Contents)
    {
        try
        {
            FileStream s = File.Open(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            StreamWriter writer = new StreamWriter(s);
            writer.Write(Contents);
            writer.Close();
        }
        catch (Exception)
        {
            throw;
        }
    }
    /// <summary>
    /// Removes each span from Left through the end of the following Right, markers included, then
    /// searches again from where the span started, because the text has shifted. Example:
    /// "a&lt;b&gt;c" with "&lt;" and "&gt;" gives "ac".
    /// </summary>
    public static string DeleteBetweenTags(string Left, string Right, string source)
    {
        int lastIndex = 0;
        string result = source;
        while (lastIndex < source.Length)
        {
            int leftIndex = ParseForWord(Left, result, lastIndex);
            int rightIndex = 0;
            if (leftIndex != -1)
            {
                rightIndex = ParseForWord(Right, result, leftIndex);
            }
            if ((leftIndex == -1) || (rightIndex == -1))
            {
                return result;
            }
            if (leftIndex < rightIndex)
            {
                result = result.Remove(leftIndex, (rightIndex - leftIndex) + Right.Length);
                lastIndex = leftIndex;
            }
            else
            {
                lastIndex++;
            }
        }
        return result;
    }

    /// <summary>
    /// Month tables for FindMonthIndex and FindLongMonthIndex. Matching is case-sensitive, so "mar"
    /// is not recognized.
    /// </summary>
    public static string[] Months = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
    public static string[] LongMonths = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
}
