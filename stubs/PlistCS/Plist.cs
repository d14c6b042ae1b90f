/*
 * Stand-in for the PlistCS plist reader: the parsing is handed on to the served package plist-cil
 * (Claunia.PropertyList), and its tree is turned into the plain values the game casts to:
 * List<object>, Dictionary<string, object>, string, long, double, bool, DateTime and byte[].
 */
using System.Collections.Generic;
using System.Linq;
using Claunia.PropertyList;

namespace PlistCS
{
    public static class Plist
    {
        public static object readPlist(string path) => Plain(PropertyListParser.Parse(path));

        public static object readPlist(byte[] data) => Plain(PropertyListParser.Parse(data));

        static object Plain(NSObject node)
        {
            switch (node)
            {
                case NSDictionary dict: return dict.ToDictionary(e => e.Key, e => Plain(e.Value));
                case NSArray array: return array.Select(Plain).ToList();
                case NSSet set: return set.AllObjects().Select(Plain).ToList();
                case NSString text: return text.Content;
                case NSNumber number:
                    if (number.isBoolean()) return number.ToBool();
                    if (number.isInteger()) return number.ToLong();
                    return number.ToDouble();
                case NSDate date: return date.Date;
                case NSData data: return data.Bytes;
                case UID uid: return uid.Bytes;
                default: return null;
            }
        }
    }
}
