/*
 * Reads a whole text file into one string, returning an empty string if opening or reading throws.
 */
using System;

namespace ProjectorSettingSimulator.ProjectorModel
{
    public static class ModelUtility
	{
        /// <summary>
        /// ファイルデータを全て読み込む
        /// </summary>
        /// <param name="readFilePath">読み込みファイルパス</param>
        /// <returns>読み込んだファイルに含まれる文字列(失敗:"")</returns>
        public static String GetReadFileAllString(String readFilePath)
        {
            String readString = "";

            // Exceptions are swallowed, so callers get "" both for an empty file and for a
            // failure.
            try
            {
                System.IO.StreamReader sr = new System.IO.StreamReader(readFilePath);
                readString = sr.ReadToEnd();
                sr.Close();
            }
            catch(Exception e)
            {

            }

            return readString;
        }
        
    }
}
