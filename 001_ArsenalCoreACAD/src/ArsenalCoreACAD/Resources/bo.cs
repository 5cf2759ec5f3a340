namespace ba
{
    /// <summary>
    /// Hidden-string table of this assembly. Its text is not in the sources: each member returns
    /// its own name, so a value written and read through the same member stays consistent.
    /// </summary>
    internal static class bo
    {
        internal static string A() => nameof(A);
        internal static string a() => nameof(a);
        internal static string B() => nameof(B);
        internal static string b() => nameof(b);
        internal static string C() => nameof(C);
        internal static string c() => nameof(c);
        internal static string D() => nameof(D);
        internal static string d() => nameof(d);
        internal static string E() => nameof(E);
        internal static string e() => nameof(e);
        internal static string F() => nameof(F);
        internal static string f() => nameof(f);
        internal static string G() => nameof(G);
        internal static string g() => nameof(g);
        internal static string H() => nameof(H);
        internal static string h() => nameof(h);
        internal static string I() => nameof(I);
        internal static string i() => nameof(i);
        internal static string J() => nameof(J);
        internal static string j() => nameof(j);
        internal static string K() => nameof(K);
        internal static string k() => nameof(k);
        internal static string L() => nameof(L);
        internal static string l() => nameof(l);
        internal static string M() => nameof(M);
        internal static string aL() => nameof(aL);
    }
}
