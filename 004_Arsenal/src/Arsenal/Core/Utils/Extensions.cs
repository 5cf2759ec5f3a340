/*
 * Collects extension methods used across the program: rounding and angle conversion for doubles
 * with text output in degrees, minutes and seconds, fuzzy comparisons that forward to
 * GenericUtils, base-26 letter labels (1 is A, 27 is AA) and string sequences, lookup-or-insert
 * helpers for lists and dictionaries, a check whether all items of a list share one value, point
 * and vector arithmetic, and PNG saving of a BitmapImage. The methods hold no shared state.
 * IndexToLetter and LetterToIndex undo each other for positive indexes and both pair zero with
 * ba.bp.v(); PreviewsSequence builds on the two. The ba.bp.w() value that GetDtoSVarEach returns
 * for mixed input is the one ForEachStoD refuses to apply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Arsenal.Core.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// Rounds toward positive infinity at the given decimal places: 1.231 with 2 gives
        /// ceil(123.1)/100 = 1.24, while -1.239 gives ceil(-123.9)/100 = -1.23.
        /// </summary>
        public static double RoundUp(this double input, int places)
        {
            double multiplier = Math.Pow(10, Convert.ToDouble(places));
            return Math.Ceiling(input * multiplier) / multiplier;
        }

        public static double R2(this double thisVal)
        {
            return Math.Round(thisVal, 2);
        }

        /// <summary>
        /// Infinite values yield ba.bp.q() instead of a number; others are rounded to two places
        /// and formatted with the current culture.
        /// </summary>
        public static string ToStringR2Infinity(this double thisVal)
        {
            if (double.IsInfinity(thisVal))
                return ba.bp.q();

            return Math.Round(thisVal, 2).ToString();
        }

        /// <summary>
        /// Multiplies by π/180; decimals, when given, rounds the result, so 180 gives π, or 3.14
        /// with decimals 2.
        /// </summary>
        public static double ToRadians(this double thisVal, int? decimals = null)
        {
            var rezult = (1 / (180 / Math.PI)) * thisVal;

            return decimals is null ? rezult : Math.Round(rezult, decimals.Value);
        }

        public static double ToDegrees(this double thisVal, int? decimals = null)
        {
            var rezult = (180 / Math.PI) * thisVal;

            return decimals is null ? rezult : Math.Round(rezult, decimals.Value);
        }

        /// <summary>
        /// Takes radians, converts them to whole arc-seconds and splits those; the part named h
        /// holds whole degrees. For 1 radian, 206264.8 rounds to 206265, giving 57 degrees, 17
        /// minutes and 45 seconds, joined with the strings from ba.bp.
        /// </summary>
        public static string ToDegreesMinSec(this double thisValRadians)
        {
            var second = (int)Math.Round(thisValRadians * 360 * 60 * 60 / (Math.PI * 2));

            int s = second % 60;
            int m = second / 60 % 60;
            int h = second / 3600;

            return h + ba.bp.R() + m.ToString(ba.bp.r()) + ba.bp.S() + s.ToString(ba.bp.r()) + ba.bp.s();
        }

        public static string ToDegreesMinSecSectional(this double thisValRadians)
        {
            // Reduces the angle to the range 0 to π/2 within its quadrant and picks a suffix per
            // quadrant; each branch leaves a value no larger than π/2, so no later branch fires
            // after one has. For π/3 the first branch gives π/2 - π/3 = π/6, printed as 30
            // degrees, 0 minutes, 0 seconds. Values at or below zero or above 2π keep ba.bp.T()
            // and are printed unchanged.
            string sectional = ba.bp.T();

            if (thisValRadians > 0 && thisValRadians <= Math.PI / 2)
            {
                sectional = ba.bp.t();
                thisValRadians = Math.PI / 2 - thisValRadians;
            }
            if (thisValRadians > Math.PI / 2 && thisValRadians <= Math.PI)
            {
                sectional = ba.bp.U();
                thisValRadians -= Math.PI / 2;
            }
            if (thisValRadians > Math.PI && thisValRadians <= Math.PI / 2 * 3)
            {
                sectional = ba.bp.u();
                thisValRadians = Math.PI / 2 * 3 - thisValRadians;
            }
            if (thisValRadians > Math.PI / 2 * 3 && thisValRadians <= Math.PI * 2)
            {
                sectional = ba.bp.V();
                thisValRadians -= Math.PI / 2 * 3;
            }

            return thisValRadians.ToDegreesMinSec() + sectional;
        }

        /// <summary>
        /// These overloads forward to GenericUtils; the ones without a fuzz argument leave the
        /// tolerance to GenericUtils.
        /// </summary>
        public static bool EqualWithFuzz(this double thisVal, double valToCompare)
        {
            return GenericUtils.Equal(thisVal, valToCompare);
        }
        public static bool MajorPlusFuzz(this double thisVal, double valToCompare)
        {
            return GenericUtils.MajorPlusFuzz(thisVal, valToCompare);
        }
        public static bool MinorMinusFuzz(this double thisVal, double valToCompare)
        {
            return GenericUtils.MinorMinusFuzz(thisVal, valToCompare);
        }

        public static bool EqualWithFuzz(this double thisVal, double valToCompare, double fuzz)
        {
            return GenericUtils.Equal(thisVal, valToCompare, fuzz);
        }
        public static bool MajorPlusFuzz(this double thisVal, double valToCompare, double fuzz)
        {
            return GenericUtils.MajorPlusFuzz(thisVal, valToCompare, fuzz);
        }
        public static bool MinorMinusFuzz(this double thisVal, double valToCompare, double fuzz)
        {
            return GenericUtils.MinorMinusFuzz(thisVal, valToCompare, fuzz);
        }

        /// <summary>
        /// Turns a 1-based index into letters in bijective base 26: 1 is A (char 65), 26 is Z, 27
        /// is AA. A remainder of 0 borrows one from the leading part, so 52 becomes 1 and 26, "AZ",
        /// and 702 becomes 26 and 26, "ZZ". Zero returns ba.bp.v().
        /// </summary>
        public static string IndexToLetter(this int thisVal)
        {
            if (thisVal == 0)
                return ba.bp.v();

            if (thisVal <= 26)
            {
                return Convert.ToChar(64 + thisVal).ToString();
            }
            else
            {
                var leadingIndex = thisVal / 26;
                var lastIndex = thisVal % 26;
                if (lastIndex == 0)
                {
                    lastIndex = 26;
                    leadingIndex--;
                }

                return IndexToLetter(leadingIndex) + IndexToLetter(lastIndex);
            }
        }

        public static string CenterText(this string thisVal, int totalLength, char charac = ' ', bool toLeft = true)
        {
            int txtLenght = thisVal.Length;
            int mod = 0;

            if (totalLength > txtLenght)
            {
                int roundDif = totalLength - txtLenght;
                mod = roundDif / 2;
            }

            // When the difference is odd the extra pad character goes left if toLeft, else right:
            // "abc" to width 8 has mod 2 and an odd difference, giving 3 pad characters before and
            // 2 after. Text already at least totalLength long keeps mod at 0.
            int _rVal = ((txtLenght - totalLength) % 2 == 0) ? 0 : 1;
            int _lval = 0;
            if (toLeft)
            {
                _lval = _rVal;
                _rVal = 0;
            }

            return new string(charac, mod + _lval) + thisVal + new string(charac, mod + _rVal);
        }

        public static string NextSequence(this string thisVal)
        {
            // Cuts as many characters from the end as the ba.bp.W() match holds, so it relies on
            // that match being the string's tail. The match is parsed as a long, incremented and
            // left-padded with '0' to its old width, so "09" becomes "10" and "99" becomes "100".
            // An empty or non-numeric match makes long.Parse throw.
            string lastNumber = Regex.Match(thisVal, ba.bp.W()).Value;
            return thisVal.Substring(0, thisVal.Length - lastNumber.Length) + ((long.Parse(lastNumber) + 1).ToString()).PadLeft(lastNumber.Length, '0');
        }
        /// <summary>
        /// Numeric strings step down by one ("5" gives "4"); any other text is read as a letter
        /// label, so "AA" (27) gives "Z" and "A" gives ba.bp.v().
        /// </summary>
        public static string PreviewsSequence(this string thisVal)
        {
            var number = 0.0;
            if (double.TryParse(thisVal, out number))
            {
                return (number - 1).ToString();
            }
            else
            {
                var index = LetterToIndex(thisVal);
                return IndexToLetter(--index);
            }
        }

        /// <summary>
        /// Reverses IndexToLetter: each character minus 64 is a digit from 1 to 26 for uppercase A
        /// to Z, weighted by powers of 26 from the right, so "AZ" is 1*26 + 26 = 52.
        /// </summary>
        public static int LetterToIndex(this string thisVal)
        {
            if (thisVal == ba.bp.v())
                return 0;

            var letterIndexes = new int[thisVal.Length];
            for (int i = 0; i < thisVal.Length; i++)
            {
                letterIndexes[i] = Convert.ToInt32(thisVal[i]) - 64;
            }

            var weight = 1;
            var rez = 0;
            for (int i = letterIndexes.Length - 1; i >= 0; i--)
            {
                rez += letterIndexes[i] * weight;
                weight *= 26;
            }
            return rez;
        }

        public static string IndexOfToString<T>(this List<T> thisList, T item)
        {
            // Pads the index to the width of the largest index: with 12 items the largest is 11,
            // so index 3 becomes "03".
            var maxLenght = (thisList.Count - 1).ToString().Length;
            return thisList.IndexOf(item).ToString().PadLeft(maxLenght, '0');
        }

        /// <summary>
        /// For a List&lt;T&gt; the instance method List&lt;T&gt;.ForEach is chosen over this one;
        /// this extension serves other IList implementations.
        /// </summary>
        public static void ForEach<OUT>(this IList<OUT> lst, Action<OUT> act)
        {
            foreach (var item in lst)
                act.Invoke(item);
        }
        /// <summary>
        /// Applies act only when value is not ba.bp.w() and parses as a double; then every item
        /// gets the same number and true is returned, otherwise nothing runs and the result is
        /// false.
        /// </summary>
        public static bool ForEachStoD<OUT>(this IList<OUT> lst, string value, Action<OUT, double> act)
        {
            if (value != ba.bp.w())
            {
                var number = 0.0;
                if (double.TryParse(value, out number))
                {
                    foreach (var item in lst)
                        act.Invoke(item, number);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first item matching get; otherwise appends add and returns it. The add value
        /// is built by the caller even when unused, while the Func overload below creates it only
        /// on a miss.
        /// </summary>
        public static T GetOrAdd<T>(this IList<T> lst, Func<T, bool> get, T add)
        {
            foreach (var item in lst)
            {
                if (get.Invoke(item))
                {
                    return item;
                }
            }

            lst.Add(add);
            return add;
        }

        public static T GetOrAdd<T>(this IList<T> lst, Func<T, bool> get, Func<T> add)
        {
            foreach (var item in lst)
            {
                if (get.Invoke(item))
                {
                    return item;
                }
            }
            var val = add.Invoke();
            lst.Add(val);
            return val;
        }


        /// <summary>
        /// Overwrites an existing key's value or inserts a new pair, where Add alone would throw on
        /// a duplicate key.
        /// </summary>
        public static void AddOrSet<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey key, TValue value)
        {
            if (dic.ContainsKey(key))
            {
                dic[key] = value;
            }
            else
            {
                dic.Add(key, value);
            }
        }
        
        /// <summary>
        /// On a miss the given value is stored and returned; on a hit the stored value wins and add
        /// is ignored.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey get, TValue add)
        {
            if (dic.ContainsKey(get))
            {
                return dic[get];
            }
            else
            {
                dic.Add(get, add);
                return add;
            }
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey get, TValue defaultVal)
        {
            if (dic.ContainsKey(get))
            {
                return dic[get];
            }
            return defaultVal;
        }

        /// <summary>
        /// The factory runs only when the key is missing.
        /// </summary>
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dic, TKey get, Func<TValue> add)
        {
            if (dic.ContainsKey(get))
            {
                return dic[get];
            }
            else
            {
                var val = add.Invoke();
                dic.Add(get, val);
                return val;
            }
        }

        /// <summary>
        /// Returns the item after the given one; for the last item it wraps to the first when
        /// doLoop is set, else returns default. An item not in the list has index -1, so the first
        /// element comes back.
        /// </summary>
        public static T Next<T>(this List<T> thisList, T item, bool doLoop = false)
        {
            var itemIndex = thisList.IndexOf(item);
            if (thisList.Count - 1 >= itemIndex + 1)
            {
                return thisList[itemIndex + 1];
            }
            else if (doLoop)
            {
                return thisList.First();
            }
            return default;
        }
        /// <summary>
        /// For the first item the result is the last item when doLoop is set, else default.
        /// </summary>
        public static T Previous<T>(this List<T> thisList, T item, bool doLoop = false)
        {
            var itemIndex = thisList.IndexOf(item);
            if (itemIndex != 0)
            {
                return thisList[itemIndex - 1];
            }
            else if (doLoop)
            {
                return thisList.Last();
            }
            return default;
        }

        /// <summary>
        /// Gives func's value as text when every item yields an equal value (2, 2, 2 gives "2"),
        /// ba.bp.w() when any differ (2, 3), and null for an empty list.
        /// </summary>
        public static string GetDtoSVarEach<ELE>(this IList<ELE> lst, Func<ELE, double> func)
        {
            Func<Func<ELE, double>, string> act = (Func<ELE, double> f) =>
            {
                if (lst.Count == 0)
                    return null;

                var fv = f.Invoke(lst.First());
                foreach (var item in lst)
                    if (!fv.Equals(f.Invoke(item)))
                        return ba.bp.w();

                return fv.ToString();
            };

            return act.Invoke(func);
        }
        /// <summary>
        /// With equal values the result is converted by RET: unchanged when RET equals IRET, else
        /// to string, double, short or int, and any other RET gives default. Differing values give
        /// ba.bp.w() for a string RET and default otherwise; an empty list gives default. With IRET
        /// int and RET double, values 3, 3 give 3.0. Convert.ToInt16 and ToInt32 throw
        /// OverflowException for values that do not fit.
        /// </summary>
        public static RET GetVarEach<ELE, RET, IRET>(this IList<ELE> lst, Func<ELE, IRET> func)
        {
            Func<Func<ELE, IRET>, RET> act = (Func<ELE, IRET> f) =>
            {
                if (lst.Count == 0)
                    return default(RET);

                var fv = f.Invoke(lst.First());
                foreach (var item in lst)
                    if (!fv.Equals(f.Invoke(item)))
                        return typeof(RET) == typeof(string) ? (RET)Convert.ChangeType(ba.bp.w(), typeof(RET)) : default;


                if (typeof(RET) == typeof(IRET))
                {
                    return (RET)Convert.ChangeType(fv, typeof(RET));
                }
                else if (typeof(RET) == typeof(string))
                {
                    return (RET)Convert.ChangeType(fv.ToString(), typeof(RET));
                }
                else if (typeof(RET) == typeof(double))
                {
                    return (RET)Convert.ChangeType(Convert.ToDouble(fv), typeof(RET));
                }
                else if (typeof(RET) == typeof(short))
                {
                    return (RET)Convert.ChangeType(Convert.ToInt16(fv), typeof(RET));
                }
                else if (typeof(RET) == typeof(int))
                {
                    return (RET)Convert.ChangeType(Convert.ToInt32(fv), typeof(RET));
                }

                return default;
            };

            return act.Invoke(func);
        }

        /// <summary>
        /// Euclidean distance: from (0,0) to (3,4) dx is 3 and dy is 4, giving 5.
        /// </summary>
        public static double GetDistance(this Point startPt, Point endPt)
        {
            double dx = endPt.X - startPt.X;
            double dy = endPt.Y - startPt.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static Point Add(this Point pt, double x, double y)
        {
            return new Point(pt.X + x, pt.Y + y);
        }
        /// <summary>
        /// Rotates a quarter turn and keeps the length: (1,0) becomes (0,-1) here and (0,1) in the
        /// counter-clockwise version.
        /// </summary>
        public static Vector PerpendicularClockwise(this Vector vector)
        {
            return new Vector(vector.Y, -vector.X);
        }
        public static Vector PerpendicularCounterClockwise(this Vector vector)
        {
            return new Vector(-vector.Y, vector.X);
        }

        public static void Save(this BitmapImage image, string filePath)
        {
            // Always encodes as PNG whatever the path's extension; an existing file is deleted and
            // FileMode.Create writes a new one.
            BitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            using (var fileStream = new FileStream(filePath, FileMode.Create))
            {
                encoder.Save(fileStream);
            }
        }
    }
}
