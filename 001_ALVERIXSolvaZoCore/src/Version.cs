/*
 * Holds a two-part major.minor version parsed from a string such as "1.10" or the popup form
 * "1.x/1.10", and compares versions only by those two integers. The constructor strips any popup
 * prefix, then Parse splits on dots and fills both fields; equality, hashing and the operators
 * read nothing else.
 */
using System;
using System.Collections.Generic;

namespace ALVERIX.SolvaZo.Core
{
    public class Version : IEquatable<Version>
    {
        int _major, _minor;

        /// <summary>
        /// バージョン文字列、例：1.10
        /// </summary>
        public string Value => string.Format("{0}.{1}", _major, _minor);

        /// <summary>
        /// ポップアップなバージョン文字列、例：1.x/1.10
        /// </summary>
        public string PopupValue => string.Format("{0}.x/{0}.{1}", _major, _minor);

        Version() { }

        /// <summary>
        /// バージョン文字列をもとにVersionを作成、文字列は必ずMINOR VERSIONまでの値を入れてください
        /// </summary>
        /// <param name="value"></param>
        public Version(string value)
        {
            // If popup version string passed, we split it's number
            if(value.Contains("/")) value = value.Split('/')[1];

            Parse(value);
        }

        void Parse(string value)
        {
            if(!value.Contains(".")) throw new ArgumentException("VersionのConstructerの引数には.の含まれる文字列であることが必須です");

            // Only the first two segments are read, so "1.10.3" parses as 1.10; "1." leaves an
            // empty minor, which TryParse rejects.
            var versions = value.Split('.');
            var maj = versions[0];
            var min = versions[1];

            if(int.TryParse(maj, out var major) && 
               int.TryParse(min, out var minor))
            {
                _major = major;
                _minor = minor;
            }
            else throw new ArgumentException(value + "という文字列のパースに失敗しました");
        }

        public override string ToString() => Value;

        public override bool Equals(object obj) => Equals(obj as Version);

        public bool Equals(Version other)
        {
            // Null never matches, and since both parts are compared as integers, "1.10" equals
            // "1.010".
            return !(other is null)
                && _major == other._major
                && _minor == other._minor;
        }

        public override int GetHashCode()
        {
            int hashCode = 1988747318;
            hashCode = hashCode * -1521134295 + _major.GetHashCode();
            hashCode = hashCode * -1521134295 + _minor.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(Version left, Version right)
        {
            // The default comparer treats two nulls as equal and otherwise calls Equals, so ==
            // accepts null on either side.
            return EqualityComparer<Version>.Default.Equals(left, right);
        }

        public static bool operator !=(Version left, Version right)
        {
            return !(left == right);
        }
    }
}
