/*
 * Keeps an in-memory file system in one static dictionary keyed by path, where a null value marks
 * a directory and a MemoryStream marks a file, and File reads and writes the same dictionary.
 * Directory paths may be stored with or without a trailing separator, so the lookups here trim or
 * append '/' before comparing.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class Directory {
    public static Dictionary<string, MemoryStream> files = new Dictionary<string, MemoryStream>();

    public static bool Exists(string path) {
        return files.ContainsKey(path) || files.ContainsKey(path.TrimEnd('/', '\\'));
    }

    public static void CreateDirectory(string path) {
        files[path] = null;
    }

    public static void Delete(string path, bool isRecursive) {
        // Reading the last character throws on an empty path; appending '/' makes "save" and
        // "save/" remove the same subtree.
        char lastChar = path[path.Length - 1];
        if (lastChar != '/' && lastChar != '\\') {
            path += '/';
        }

        if ( isRecursive ) {
            // Keys are collected first and removed afterwards, because removing from the
            // dictionary while enumerating its Keys throws.
            List<string> removeList = new List<string>();
            foreach ( string file in files.Keys ) {
                if ( file.StartsWith( path, StringComparison.Ordinal ) || file + '/' == path ) {
                    removeList.Add( file );
                }
            }
            foreach ( string remove in removeList ) {
                files.Remove( remove );
            }
        } else if ( Exists( path ) ) {
            files.Remove( path );
            files.Remove( path.TrimEnd( '/', '\\' ) );
        }
    }

    public static string[] GetFiles(string path) {
        List<string> result = new List<string>();
        string folder = path.TrimEnd('/', '\\') + '/';
        foreach (string file in files.Keys) {
            // Example: for "save" the folder is "save/", so "save/a.dat" is returned,
            // "save/sub/b.dat" is skipped for its later separator, and directory entries are
            // skipped by their null value.
            if (file.StartsWith(folder, StringComparison.Ordinal) && file.IndexOfAny(new char[] { '/', '\\' }, folder.Length) < 0 && files[file] != null) {
                result.Add(file);
            }
        }
        return result.ToArray();
    }

    public static string[] GetDirectories(string path) {
        List<string> result = new List<string>();
        char lastChar = path[path.Length - 1];
        if (lastChar != '/' && lastChar != '\\') {
            path += '/';
        }
        foreach (string file in files.Keys) {
            if (file.StartsWith(path, StringComparison.Ordinal) && files[file] == null) {
                string name = file.Substring(path.Length).TrimEnd('/', '\\');
                if (name.Length > 0 && !name.Contains("/") && !name.Contains("\\")) {
                    result.Add(path + name);
                }
            }
        }
        return result.ToArray();
    }
}
