using System;
using System.Collections;
using System.IO;

public class StringParser
{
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
    public static bool StringEqualsWordByWord(string Word1, string Word2)
    {
        string[] strArray = new string[] { " ", ".", ",", "'", "\"", "-" };
        string str = Word1.ToLower();
        string str2 = Word2.ToLower();
        string[] strArray2 = str.Split(strArray, StringSplitOptions.RemoveEmptyEntries);
        string[] strArray3 = str2.Split(strArray, StringSplitOptions.RemoveEmptyEntries);
        bool flag = true;
        foreach (string str3 in strArray3)
        {
            if (Array.IndexOf(strArray2, str3) == -1)
            {
                flag = false;
            }
        }

        return flag;
    }
    public static DateTime GetDateFromReuDataString(string DateStr)
    {
        try
        {
            char[] chArray = new char[] { ' ', '\\', '"', ',' };
            string[] strArray = DateStr.Split(chArray, StringSplitOptions.RemoveEmptyEntries);
            string str = strArray[1];
            int num = 0;
            int index = 0;
            while (index < strArray.Length)
            {
                num = FindMonthIndex(strArray[index]);
                if (num == -1)
                {
                    num = FindLongMonthIndex(strArray[index]);
                }
                if (num != -1)
                {
                    break;
                }
                index++;
            }
            int num3 = 0;
            int num4 = 0;
            while (num4 < strArray.Length)
            {
                try
                {
                    num3 = int.Parse(strArray[num4]);
                    if (num3 < 50)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
                num4++;
            }
            int num5 = 0;
            for (int i = 0; i < strArray.Length; i++)
            {
                try
                {
                    num5 = int.Parse(strArray[i]);
                    if (num5 > 0x3e8)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            if (num != -1)
            {
                return new DateTime(num5, num, num3);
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
    public static string ClearSpaces(string Str)
    {
        string[] words = GetWordsOnly(Str);
        string str = "";
        foreach (string str2 in words)
        {
            str = str + str2 + " ";
        }
        if (str.Length > 1)
        {
            str = str.Remove(str.Length - 1, 1);
        }
        return str;
    }
    public static string[] GetWordsOnly(string Str)
    {
        new ArrayList();
        string[] splitter = new string[] { "&#174;" };
        Str = ClearOccurences(Str, splitter);
        string[] separator = new string[] { " ", ".", ",", ";", ":", "!", "?", "@", "#", "%", "$", "+" };
        return Str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
    }
    public static ArrayList ReturnBetweenTags(string Left, string Right, string source, int StartIndex)
    {
        return ReturnBetweenTags(Left, Right, source, StartIndex, source.Length);
    }
    public static ArrayList ReturnBetweenTags(string Left, string Right, string source, int StartIndex, int EndIndex)
    {
        int num = StartIndex;
        ArrayList list = new ArrayList();
        while (num < EndIndex)
        {
            int num2 = ParseForWord(Left, source, num);
            int num3 = 0;
            if (num2 != -1)
            {
                num3 = ParseForWord(Right, source, num2);
            }
            if ((num2 == -1) || (num3 == -1))
            {
                return list;
            }
            if (num2 < num3)
            {
                char[] dst = new char[(num3 - num2) - Left.Length];
                source.CopyTo(num2 + Left.Length, dst, 0, (num3 - num2) - Left.Length);
                num = num3;
                if (num < EndIndex)
                {
                    list.Add(new string(dst));
                }
            }
            else
            {
                num++;
            }
        }
        return list;
    }
    public static string ReturnBetweenFirstTags(string Left, string Right, string source, int StartIndex)
    {
        int num = StartIndex;
        string str2 = "";
        int num2 = ParseForWord(Left, source, num);
        int num3 = 0;
        if (num2 != -1)
        {
            num3 = ParseForWord(Right, source, num2);
        }
        if ((num2 == -1) || (num3 == -1))
        {
            return null;
        }
        if (num2 >= num3)
        {
            return null;
        }
        char[] dst = new char[(num3 - num2) - Left.Length];
        source.CopyTo(num2 + Left.Length, dst, 0, (num3 - num2) - Left.Length);
        str2 = new string(dst);
        return str2;
    }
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
    public static string ClearOccurences(string Source, string[] SplitStrs)
    {
        string[] strArray = Source.Split(SplitStrs, StringSplitOptions.RemoveEmptyEntries);
        string str = "";
        foreach (string str2 in strArray)
        {
            str = str + str2;
        }
        return str;
    }
    public static string ClearHTML(string html)
    {
        string[] separator = new string[] { "\n", "\r" };
        string[] strArray2 = html.Split(separator, StringSplitOptions.RemoveEmptyEntries);
        string str = "";
        foreach (string str2 in strArray2)
        {
            str = str + str2 + " ";
        }
        return str;
    }
    public static string OpenTextFile(string FileName)
    {
        FileStream s = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        StreamReader reader = new StreamReader(s);
        string str = reader.ReadToEnd();
        reader.Close();
        return str;
    }
    public static void SaveTextFile(string FileName, string Contents)
    {
        try
        {
            FileStream s = File.Open(FileName, FileMode.Create, (FileAccess.Read | FileAccess.Write), FileShare.ReadWrite);
            StreamWriter writer = new StreamWriter(s);
            writer.Write(Contents);
            writer.Close();
        }
        catch (Exception)
        {
            throw;
        }
    }
    public static string DeleteBetweenTags(string Left, string Right, string source)
    {
        int num = 0;
        string str = source;
        while (num < source.Length)
        {
            int num2 = ParseForWord(Left, str, num);
            int num3 = 0;
            if (num2 != -1)
            {
                num3 = ParseForWord(Right, str, num2);
            }
            if ((num2 == -1) || (num3 == -1))
            {
                return str;
            }
            if (num2 < num3)
            {
                str = str.Remove(num2, (num3 - num2) + Right.Length);
                num = num2;
            }
            else
            {
                num++;
            }
        }
        return str;
    }

    public static string[] Months = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
    public static string[] LongMonths = new string[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
}
