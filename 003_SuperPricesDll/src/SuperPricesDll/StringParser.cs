/*
 * Provides text and file helpers for fetching web pages and pulling values out of their markup.
 * Page text comes from an HTTP GET or a text file, and ReturnBetweenTags, with its shorter
 * overloads, collects every substring that sits between a left and a right marker. ParseForWord
 * and ParseForWordEnd return -1 once a search fails, so chained searches stop cleanly. The two
 * save methods report failure by returning the exception text and success by returning an empty
 * string, while the open methods let exceptions reach the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Collections;

namespace SuperPricesDll
{
    public class StringParser
    {
        /// <summary>
        /// Sends a GET with a fixed user agent and reads the whole body as text; any exception,
        /// including a bad URI, a network failure or an HTTP error status, gives an empty string,
        /// so a failed fetch looks the same as an empty page.
        /// </summary>
        public string OpenWepPage(string uri)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = "Mozilla/4.0 (compatible; MSIE 10.0; Windows NT 5.0; .NET CLR 1.1.4322)";
                request.Method = "GET";
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    System.IO.Stream resStream = response.GetResponseStream();
                    System.IO.StreamReader reader = new System.IO.StreamReader(resStream);
                    string res = reader.ReadToEnd();
                    response.Close();
                    return res;
                }
            }
            catch(System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sizes the array from the stream length and fills it one byte at a time;
        /// FileShare.ReadWrite lets the file be read while another process still has it open for
        /// writing.
        /// </summary>
        public byte[] OpenBinaryFile(string FileName)
        {
            FileStream fsSource = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using (BinaryReader br = new BinaryReader(fsSource))
            {
                byte[] bytes = new byte[fsSource.Length];
                for (int i = 0; i < bytes.Length; i++) bytes[i] = br.ReadByte();
                br.Close();
                return bytes;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file; the result is an empty string on success or
        /// the exception text on failure.
        /// </summary>
        public string SaveBinaryFile(string FileName,byte[] data)
        {
            try
            {
                FileStream fsSource = File.Open(FileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                BinaryWriter bw=new BinaryWriter(fsSource);
                for (int i = 0; i < data.Length; i++) bw.Write(data[i]);
                bw.Close();
                return "";
            }
            catch (System.Exception e)
            {
                return e.ToString();
            }
        }


        public string GetAddress(string company)
        {
            // The company symbol replaces the single ~ placeholder in the query template.
            return "http://finance.yahoo.com/q/ks?s=~+Key+Statistics".Replace("~", company);
        }


        /// <summary>
        /// For example, with Left "&lt;b&gt;", Right "&lt;/b&gt;" and source
        /// "&lt;b&gt;1&lt;/b&gt;&lt;b&gt;2&lt;/b&gt;", the first left marker is at 0 and the right
        /// one at 4, giving "1" (length 4-0-3); the search resumes at 4, finds "2" between 8 and
        /// 12, and then finds no more left markers and returns.
        /// </summary>
        public ArrayList ReturnBetweenTags(string Left, string Right, string source, int StartIndex, int EndIndex)
        {
            int lastIndex=StartIndex;
            
            ArrayList found = new ArrayList();
            
            while (lastIndex<EndIndex)
            {
                int leftIndex = ParseForWord(Left, source, lastIndex);
                int rightIndex = 0;
                if (leftIndex != -1) rightIndex = ParseForWord(Right, source, leftIndex + Left.Length);
                if (leftIndex == -1 || rightIndex == -1) return found;
                if (leftIndex < rightIndex)
                {
                    char[] Words = new char[rightIndex - leftIndex-Left.Length];
                    source.CopyTo(leftIndex + Left.Length, Words, 0, rightIndex - leftIndex - Left.Length);


                    // Resuming at the closing marker keeps found spans from overlapping.
                    lastIndex = rightIndex;

                    // A match is kept only if its closing marker starts before EndIndex; otherwise
                    // it is dropped and the loop ends.
                    if (lastIndex < EndIndex) found.Add(new string(Words));
                }
                else lastIndex++;
                

            }
            return found;
            
        }

        /// <summary>
        /// A -1 start is passed through, so the result of a failed search can be fed straight in; a
        /// start at or beyond the end gives -1 rather than reaching IndexOf.
        /// </summary>
        public int ParseForWord(string word, string Src, int Start)
        {
            if (Start == -1) return -1;
            if (Start < Src.Length)
            {
                return Src.IndexOf(word, Start);
            }
            else return -1;
        }

        /// <summary>
        /// Returns the index just past the match: "ab" in "xxab" from 0 is found at 2, so 4 is
        /// returned.
        /// </summary>
        public int ParseForWordEnd(string word, string Src, int Start)
        {
            if (Start == -1) return -1;
            if (Start < Src.Length)
            {
                int index = Src.IndexOf(word, Start);
                if (index == -1) return -1;
                return index+word.Length;
            }
            else return -1;
        }
        

        /// <summary>
        /// Searches the whole source from index 0.
        /// </summary>
        public ArrayList ReturnBetweenTags(string Left, string Right, string source)
        {
            return ReturnBetweenTags(Left, Right, source, 0);
        }

        /// <summary>
        /// Searches from StartIndex to the end of the source.
        /// </summary>
        public ArrayList ReturnBetweenTags(string Left, string Right, string source, int StartIndex)
        {
            return ReturnBetweenTags(Left, Right, source, StartIndex, source.Length);
        }


        
        /// <summary>
        /// Reads the whole file as text; any exception reaches the caller.
        /// </summary>
        public string OpenTextFile(string FileName)
        {
            FileStream fsSource = File.Open(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            StreamReader txtreader = new StreamReader(fsSource);
            string src = txtreader.ReadToEnd();
            txtreader.Close();
            return src;
        }

        /// <summary>
        /// Removes every listed separator by splitting on them and joining the pieces, so "a,b;;c"
        /// with "," and ";" becomes "abc".
        /// </summary>
        public string ClearOccurences(string Source, string[] SplitStrs)
        {
            string[] nsrc = Source.Split(SplitStrs, StringSplitOptions.RemoveEmptyEntries);
            string src = "";
            foreach (string s in nsrc) src += s;
            return src;
        }


        /// <summary>
        /// Follows the same contract as SaveBinaryFile: it truncates the file and returns an empty
        /// string, or the exception text on failure.
        /// </summary>
        public string SaveTextFile(string FileName, string Contents)
        {
            try
            {
                FileStream fsSource = File.Open(FileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                StreamWriter txtwriter = new StreamWriter(fsSource);
                txtwriter.Write(Contents);
                txtwriter.Close();
            }
            catch (System.Exception e)
            {
                return e.ToString();
            }
            return "";
        }
    }
}
