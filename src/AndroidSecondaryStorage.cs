/*
 * Stores string values as single files under Unity's persistent data path, one file per key.
 * SetKey, GetKey and Exists each turn the key into a file name the same way: trim it, replace
 * spaces with underscores, then check it against IsAlphanumeric. Because the rule is shared, a key
 * written by SetKey is found again by the other two. Values are Base64-encoded on write and
 * decoded on read. Read and write failures are logged rather than thrown, and GetKey then returns
 * the caller's default.
 */
using System;
using UnityEngine;
using EduUtils.Common;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// Android secondary storage (internal SD Card)
/// </summary>
public static class AndroidSecondaryStorage
{
    /// <summary>
    /// Get path for unity persistent data. 
    /// Base on information found on : https://docs.unity3d.com/ScriptReference/Application-persistentDataPath.html
    /// </summary>
    /// <returns></returns>
    private static string GetStoragePath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// A key of " high score " becomes the file "high_score". An empty or all-space name trims to
    /// "", fails the pattern and throws FormatException. Only IOException is caught, so any other
    /// exception reaches the caller.
    /// </summary>
    public static void SetKey(string name, string value)
    {
        string finalName = name.Trim().Replace(' ', '_');
        if (!IsAlphanumeric(finalName))
            throw new System.FormatException("The key name '" + finalName + "' contains non-alphanumeric characters. It must only contain A-Z, a-z, 0-9.");


        string storeFile = System.IO.Path.Combine(GetStoragePath(), finalName);

        // Encode our value to Base64(to remove danger a little bit)
        string b64data = EduUtils.Common.StringUtils.Base64Encode(value);

        // Try to write the contents to the file
        try
        {
            // The key cannot hold path separators, so this directory is the storage root, created
            // on first use.
            var directory = Path.GetDirectoryName(storeFile);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(storeFile, b64data);
        }
        catch (System.IO.IOException e)
        {
            Debug.LogError("Failed to write file " + storeFile + ": " + e.Message);
        }
    }

    public static string GetKey(string name, string defaultValue)
    {
        string finalName = name.Trim().Replace(' ', '_');
        if (!IsAlphanumeric(finalName))
            throw new System.FormatException("The key name '" + finalName + "' contains non-alphanumeric characters. It must only contain A-Z, a-z, 0-9.");


        string storeFile = System.IO.Path.Combine(GetStoragePath(), finalName);

        // A missing file, a read error and content that is not valid Base64 all end in the default
        // value.
        if (File.Exists(storeFile))
        {
            try
            {
                return StringUtils.Base64Decode(File.ReadAllText(storeFile));
            }
            catch (System.IO.IOException e)
            {
                Debug.LogError("Failed to read file " + storeFile + ": " + e.Message);
            }
            catch (System.FormatException e)
            {
                Debug.LogError("Failed to decode Base64 content from " + storeFile + ": " + e.Message);
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// The pattern accepts letters, digits, underscore and hyphen, and needs at least one
    /// character.
    /// </summary>
    public static bool IsAlphanumeric(string input){
        string pattern = "^[a-zA-Z0-9_-]+$";
        return Regex.IsMatch(input, pattern);
    }

    /// <summary>
    /// Only checks whether the file is present; it does not read or decode the content.
    /// </summary>
    public static bool Exists(string name){
        string finalName = name.Trim().Replace(' ', '_');
        if (!IsAlphanumeric(finalName))
            throw new System.FormatException("The key name '" + name + "' contains non-alphanumeric characters. It must only contain A-Z, a-z, 0-9.");

        var fullPath = Path.Combine(GetStoragePath(), finalName);

        return File.Exists(fullPath);
    }
}
