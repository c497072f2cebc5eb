/*
 * Gives file-style create, copy, open and read over the stream dictionary in Directory.files, so a
 * path is a file once a stream is stored under it.
 */
using System;
using System.IO;
using UnityEngine;

public class File {
    public static bool Exists(string path) {
        // Also true for a directory entry, whose value is null.
        return Directory.files.ContainsKey(path);
    }

    public static Stream Create(string path) {
        // Replaces any existing entry and returns the stored stream itself, so what is written to
        // it is what Open and ReadAllBytes later see.
        Directory.files[path] = new MemoryStream();
        Debug.Log(path);
        return Directory.files[path];
    }

    public static void Copy(string source, string dest, bool isOverride) {
        if (isOverride || !Directory.files.ContainsKey(dest) ) {
            MemoryStream value;
            if ( Directory.files.TryGetValue( source, out value ) ) {
                byte[] data = value.ToArray();
                Directory.files[dest] = new MemoryStream();
                Directory.files[dest].Write( data, 0, data.Length );
            } else {
                throw new Exception("Error to copy file! Source file " + source + " is not present.");
            }
        } else {
            throw new Exception("Error to copy file! File " + dest + " already exist.");
        }
    }

    public static Stream Open(string path) {
        if ( Directory.files.ContainsKey( path ) ) {
            // Every caller gets the same stream, so it is rewound here; Copy leaves its new stream
            // positioned at the end.
            Directory.files[path].Position = 0;
            return Directory.files[path];
        } else {
            throw new Exception("Error to open file! File " + path + " is not present.");
        }
    }

    public static byte[] ReadAllBytes(string path) {
        if (Directory.files.ContainsKey(path)) {
            return Directory.files[path].ToArray();
        } else {
            throw new Exception("Error to read file! File " + path + " is not present.");
        }
    }
}
