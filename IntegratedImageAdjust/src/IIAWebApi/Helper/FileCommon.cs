/*
 * Static helpers for uploaded image files. It provides an extension check that accepts only .jpg
 * and .jpeg, Base64 conversion in both directions, and a name builder that replaces invalid
 * characters and appends a timestamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IIAWebApi.Service;

namespace IIAWebApi.Helper;

public static class FileCommon
{
    /// <summary>
    /// 文件格式检查
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static bool IsFileTypeAllowed(string fileName)
    {
        List<string> listType = new List<string>(){ ".jpg", ".jpeg" };
        // Lower-casing makes the check case-insensitive, so PHOTO.JPG passes. A name without an
        // extension yields an empty string and fails.
        var fileExtned = Path.GetExtension(fileName).ToLower();
        return listType.Any(mm =>mm == fileExtned);
    }
    
    /// <summary>  
    /// Base64转换byte数组  
    /// </summary>  
    /// <param name="base64Data">Base64字符串</param> 
    /// <returns>byte数组</returns>  
    public static byte[] ConvertBase64DataToByte(string base64Data)
    {
        try
        {
            return Convert.FromBase64String(base64Data);
        }
        catch
        {
            // Any conversion failure, including null or malformed input, returns an empty array,
            // which looks the same as an empty payload.
            return [];
        }
    }

    /// <summary>  
    /// byteData转换Base64  
    /// </summary>  
    /// <param name="bytes">二进制</param>
    /// <returns>Base64数组</returns>  
    public static string ConvertToBase64ByteToString(byte[] bytes)
    {
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// 生成唯一文件名
    /// </summary>
    /// <param name="originalFileName">原始文件名</param>
    /// <returns>安全的唯一文件名</returns>
    public static string GenerateSafeFileName(string originalFileName)
    {
        // 1. 获取文件扩展名（避免修改格式）
        string extension = Path.GetExtension(originalFileName);
        // 2. 获取无扩展名的文件名
        string fileNameWithoutExt = Path.GetFileNameWithoutExtension(originalFileName);
        
        // 3. 清理非法字符（替换所有Windows禁止的字符）
        var invalidChars = Path.GetInvalidFileNameChars();
        string safeFileName = invalidChars.Aggregate(fileNameWithoutExt, (current, c) => current.Replace(c, '_'));
        
        // 4. 生成唯一后缀（毫秒级时间戳）
        string timestamp = DateTime.Now.ToString("yyyyyMMddhhmmssfff"); 
      
        // The year is padded to five digits and hh is the 12-hour clock, giving an 18-digit
        // suffix. The invalid-character set depends on the running OS.
        return $"{safeFileName}_{timestamp}{extension}";
    }
}
