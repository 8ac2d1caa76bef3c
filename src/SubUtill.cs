using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using System.Linq;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class SubUtill
{
    public enum TYPE_CHANNEL
    {
        GUEST = 0,
        GOOGLE = 1,
        GAMCENTER = 2,
    }

    public enum TYPE_COLLECT
    {
        ITEM = 1,
        MONSTER = 2,
        REFUGEE = 3,
    }

    public static int m_iServerTimeStamp = 0;

    public static string GetGameMarketLink()
    {
        string marketLink = string.Empty;

#if UNITY_IPHONE
        marketLink = "https://itunes.apple.com/us/app/지하세계/id1386034390?ls=1&mt=8";
#else
        marketLink = "https://play.google.com/store/apps/details?id=com.zaldenex.underworld.google";
#endif

        return marketLink;
    }

    public static void ShowLog(bool msg)
    {
#if SHOW_LOG
        Debug.Log(msg);
#endif      
    }

    public static void ShowLog(string msg)
    {
#if SHOW_LOG
        Debug.Log(msg);
#endif
    }

    public static void ShowLog(int msg)
    {
#if SHOW_LOG
        Debug.Log(msg);
#endif
    }

    public static void ShowLog(long msg)
    {
#if SHOW_LOG
        Debug.Log(msg);
#endif
    }

    private static string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }

    public static void InQuireOpen()
    {
        string toAddress = "support@game-studio.example";
        string subject = EscapeURL("【문의】 " + PlayerManager.GetInst().GetNickName());
        string body = EscapeURL("" +
            "유저 닉네임 : " + PlayerManager.GetInst().GetNickName() +
            "\n작성 시간 : " + System.DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss tt") +
            "\nGame Version : " + GetClientVer() +
            "\n\nDevice Model : " + SystemInfo.deviceModel +
            "\nDevice OS : " + SystemInfo.operatingSystem +
            "\n문의내용 : \n");
        Application.OpenURL("mailto:" + toAddress + "?subject=" + subject + "&body=" + body);
    }

    public static int ParseResponseCode(string statusLine)
    {
        // HTTP/#.# ### StatusDescription
        string[] split = statusLine.Split(' ');
        // Second item in array is the response code
        return int.Parse(split[1]);
    }

    public static string GetClientVer()
    {
        int pubkey = int.Parse(Globals.CLIENT_VERSION) + 100;
        string gameVersion = pubkey.ToString().Substring(0, 1) + ".";
        gameVersion += pubkey.ToString().Substring(1, 1) + ".";
        gameVersion += pubkey.ToString().Substring(2, 1);
        return gameVersion;
    }

    public static bool NickNameCheck(string str)
    {
        for (int i = 0; i < str.Length; i++)
        {
            if (!IsKorean(str[i]) && !IsEnglish(str[i]) && !IsNumeric(str[i]))
            {
                if(!str[i].Equals(' ') && !IsChinese(str[i]) && !IsJapanese(str[i]))
                    return false;
            }
        }
        return true;
    }

    public static bool MappingIdCheck(string str)
    {
        for (int i = 0; i < str.Length; i++)
        {
            bool isCheck = false;
            if (IsEnglish(str[i])) isCheck = true;
            if (IsNumeric(str[i])) isCheck = true;
            if(!isCheck) return false;
        }
        return true;
    }

    public static bool MappingPasswordCheck(string str)
    {
        for (int i = 0; i < str.Length; i++)
        {
            if (IsKorean(str[i]) || IsChinese(str[i]) || IsJapanese(str[i]))
                return false;
        }
        return true;
    }

    public static bool IsKorean(char ch)
    {
        if ((0xAC00 <= ch && ch <= 0xD7AF) || // 가-힣
            (0x3131 <= ch && ch <= 0x318F) || // ㄱ-ㅣ
            (0x1100 <= ch && ch <= 0x11FF))   // ᄀ-ᇿ
        {
            return true;
        }
        return false;
    }

    public static bool IsEnglish(char ch)
    {
       if((0x41 <= ch && ch <= 0x5A) || // A-Z
          (0x61 <= ch && ch <= 0x7A))  // a-z
        {
            return true;
        }
       return false;
    }

    public static bool IsChinese(char ch)
    {
        if((0x20000 <= ch && ch <= 0x2A6DF) ||//extended b
           (0x4E00 <= ch && ch <= 0x9FFF) || //unified
           (0x3400 <= ch && ch <= 0x4DBF) || //extended a
           (0xF900 <= ch && ch <= 0xFAFF))//compatibility
        {
            return true;
        }
        return false;
    }

    public static bool IsJapanese(char ch)
    {
        if((0x3040 <= ch && ch <= 0x309F) || // 히라가나
           (0x30A0 <= ch && ch <= 0x30FF))  // 가타가나
        {
            return true;
        }
        return false;
    }

    public static bool IsNumeric(char ch)
    {
        if ((0x30 <= ch && ch <= 0x39)) // 0-9
        {
            return true;
        }
        return false;
    }

    public static bool IsAllowedCharacter(char ch, string allowedCharacters)
    {
        return allowedCharacters.Contains(ch);
    }

    public static byte[] StringToByteArray(string hex)
    {
        return Enumerable.Range(0, hex.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                 .ToArray();
    }

    public static int GetTwoArrayRandomValue(int[,] array)
    {
        int totalWeight = 0;
        int arrLen = array.GetLength(0);
        for (int i = 0; i < arrLen; i++)
        {
            totalWeight += array[i, 1];
        }
        
        int value = UnityEngine.Random.Range(1, totalWeight + 1);
        int result = 0;
        for (int i = 0; i < arrLen; i++)
        {
            value -= array[i, 1];
            if (value <= 0)
            {
                result = array[i, 0];
                break;
            }
        }

        return result;
    }

    public static Vector2 GetRandomMoveDir()
    {
        Vector3 dir	= Vector3.up;
		Quaternion r	= Quaternion.Euler(0, 0, (float)(Random.Range (0, 361)));
		Vector2 moveDir	= r * dir;
        return moveDir;
    }    

    public static Dictionary<string, int> SplitField(string strFields)
    {
        string[] fields = strFields.Split(';');
        Dictionary<string,int> dic = new Dictionary<string, int>();
        for(int i = 0; i < fields.Length; ++i)
        {                
            if(i == fields.Length-1)
                fields[i] = fields[i].Substring(0, fields[i].Length-1);
            dic[fields[i]] = i;
        }

        return dic;
    }

    public static int GetServerTime()
    {
        return DateTimeToSecondTime(DateTime.UtcNow) + m_iServerTimeStamp;
    }

    public static DateTime SecondTimeToDateTime(int nowTime)
    {
        return new System.DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(nowTime);
    }

    public static int DateTimeToSecondTime(DateTime dateTime)
    {
        System.DateTime standardDate = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
        TimeSpan nowTimeSpan = dateTime - standardDate;
        return (int)System.Math.Floor(nowTimeSpan.TotalSeconds);
    }

    public static string GetStringTimeBySecond(float time)
    {
        int minute = (int)time / 60;
        int second = (int)time % 60;
        int hour = minute / 60;
        int day = hour / 24;
        minute %= 60;
        hour %= 24;
        string result = string.Empty;
        if (day > 0)
        {
            result += day + LanguageManager.GetInst().GetText("DAY") + " ";
        }            
        result += string.Format("{0:00}" + LanguageManager.GetInst().GetText("HOUR") + " {1:00}" + LanguageManager.GetInst().GetText("MIN") + " {2:00}" + LanguageManager.GetInst().GetText("SEC"), hour, minute, second);
        return result;
    }

    public static string GetMinLimitTimeBySecond(float time)
    {
        int minute = (int)time / 60;
        int second = (int)time % 60;
        int hour = minute / 60;
        int day = hour / 24;
        minute %= 60;
        hour %= 24;
        string result = string.Format("{0:00}:{1:00}", minute, second);
        return result;
    }

    public static string GetTimeBySecond(float time)
    {
        int minute = (int)time / 60;
        int second = (int)time % 60;
        int hour = minute / 60;
        int day = hour / 24;
        minute %= 60;
        hour %= 24;
        string result = string.Empty;
        if (day > 0)
        {
            result += day + LanguageManager.GetInst().GetText("DAY") + " ";
        }
        result += string.Format("{0:00}:{1:00}:{2:00}", hour, minute, second);
        return result;
    }    

    public static float[] GetFloatOneArrayStr(string strArray)
    {
        System.Net.Json.JsonTextParser parser = new System.Net.Json.JsonTextParser();
        System.Net.Json.JsonArrayCollection obj = parser.Parse(strArray) as System.Net.Json.JsonArrayCollection;
        float[] arrValue = new float[obj.Count];
        for (int j = 0; j < obj.Count; j++)
        {
            arrValue[j] = (float.Parse(obj[j].GetValue().ToString()));
        }

        return arrValue;
    }

    public static int[] GetIntOneArrayStr(string strArray)
    {
        System.Net.Json.JsonTextParser parser = new System.Net.Json.JsonTextParser();
        System.Net.Json.JsonArrayCollection obj = parser.Parse(strArray) as System.Net.Json.JsonArrayCollection;
        int[] arrValue = new int[obj.Count];
        for (int j = 0; j < obj.Count; j++)
        {
            arrValue[j] = (int.Parse(obj[j].GetValue().ToString()));
        }

        return arrValue;
    }

    public static int[,] GetIntTwoArrayStr(string strArray, int size)
    {
        System.Net.Json.JsonTextParser parser = new System.Net.Json.JsonTextParser();
        System.Net.Json.JsonArrayCollection obj = parser.Parse(strArray) as System.Net.Json.JsonArrayCollection;
        int[,] arrValue = new int[obj.Count, size];
        for (int j = 0; j < obj.Count; j++)
        {
            System.Net.Json.JsonArrayCollection col = (System.Net.Json.JsonArrayCollection)obj[j];
            for (int i = 0; i < col.Count; i++)
            {
                arrValue[j, i] = (int.Parse(col[i].GetValue().ToString()));
            }
        }

        return arrValue;
    }

    public static string FormatBytes(byte[] bytes)
    {
        string result = string.Empty;
        foreach (var b in bytes)
        { result += string.Format("{0:X2} ", b); }
        return result;
    }
    public static string BytesTo16String(byte[] bytes)
    {
        string result = string.Empty;
        for (int i = bytes.Length - 1; i >= 0; i--)
        {
            result += string.Format("{0:X2}", bytes[i]);
        }
        return result;
    }

    public static string Base64Encoding(string EncodingText)
    {
        byte[] Array_EncodingText = System.Text.Encoding.UTF8.GetBytes(EncodingText);
        return System.Convert.ToBase64String(Array_EncodingText);
    }

    public static string Base64Decoding(string DecodingText)
    {
        byte[] Array_DecodingText;
        try
        {
            Array_DecodingText = System.Convert.FromBase64String(DecodingText);
        }
        catch (System.Exception)
        {
            return string.Empty;
        }       
        return System.Text.Encoding.UTF8.GetString(Array_DecodingText);
    }

    // 문자열 암호화
    public static byte[] EncryptStringToBytes(string plainText)
    {
        if (plainText == null || plainText.Length <= 0)
            throw new ArgumentNullException("plainText");

        byte[] encrypted;
        using (RijndaelManaged rijAlg = new RijndaelManaged())
        {
            string nSecurityKey = "YOUR_16BYTE_KEY!";
            string nSecurityIV = "YOUR_16BYTE_IV!!";

            rijAlg.KeySize = 128;
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.Key = System.Text.Encoding.UTF8.GetBytes(nSecurityKey);
            rijAlg.IV = System.Text.Encoding.UTF8.GetBytes(nSecurityIV);

            ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }
                    encrypted = msEncrypt.ToArray();
                }
            }
        }
        return encrypted;
    }

    // 문자열 복호화
    public static string DecryptStringFromBytes(byte[] cipherText)
    {
        if (cipherText == null || cipherText.Length <= 0)
            throw new ArgumentNullException("cipherText");

        string plaintext = null;
        using (RijndaelManaged rijAlg = new RijndaelManaged())
        {
            string nSecurityKey = "YOUR_16BYTE_KEY!";
            string nSecurityIV = "YOUR_16BYTE_IV!!";

            rijAlg.KeySize = 128;
            rijAlg.Mode = CipherMode.CBC;
            rijAlg.Key = System.Text.Encoding.UTF8.GetBytes(nSecurityKey);
            rijAlg.IV = System.Text.Encoding.UTF8.GetBytes(nSecurityIV);

            ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }
        }
        return plaintext;
    }
}
