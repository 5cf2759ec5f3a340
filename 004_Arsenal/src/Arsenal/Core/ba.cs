namespace Arsenal.Core
{
    /// <summary>
    /// Hidden-string accessors called by the library. Their table is not part of the code, so each
    /// accessor returns its own name. The class is internal and sits in Arsenal.Core so that it is
    /// reached from Arsenal.Core.Utils and Arsenal.Core.Properties without clashing with another
    /// assembly's own "ba".
    /// </summary>
    internal static class ba
    {
        internal static class bp
        {
            internal static string Q() => nameof(Q);
            internal static string R() => nameof(R);
            internal static string S() => nameof(S);
            internal static string T() => nameof(T);
            internal static string U() => nameof(U);
            internal static string V() => nameof(V);
            internal static string W() => nameof(W);
            internal static string X() => nameof(X);
            internal static string Y() => nameof(Y);
            internal static string Z() => nameof(Z);
            internal static string aA() => nameof(aA);
            internal static string aa() => nameof(aa);
            internal static string q() => nameof(q);
            internal static string r() => nameof(r);
            internal static string s() => nameof(s);
            internal static string t() => nameof(t);
            internal static string u() => nameof(u);
            internal static string v() => nameof(v);
            internal static string w() => nameof(w);
            internal static string x() => nameof(x);
            internal static string y() => nameof(y);
            internal static string z() => nameof(z);
        }
    }
}
