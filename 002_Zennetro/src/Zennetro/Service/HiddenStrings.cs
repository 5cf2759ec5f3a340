// The program's hidden-string tables. Their texts are not in these sources: each member returns
// its own name, so code that writes and reads through the same member stays consistent.
namespace dz
{
    /// <summary>
    /// One table, reached as dz.fa and as Zennetro.dz.fa.
    /// </summary>
    internal class fa
    {
        public static string A() => nameof(A);
        public static string aL() => nameof(aL);
        public static string Bc() => nameof(Bc);
        public static string cf() => nameof(cf);
        public static string cN() => nameof(cN);
        public static string CS() => nameof(CS);
        public static string cU() => nameof(cU);
        public static string cu() => nameof(cu);
        public static string cV() => nameof(cV);
        public static string cv() => nameof(cv);
        public static string cW() => nameof(cW);
        public static string cw() => nameof(cw);
        public static string cX() => nameof(cX);
        public static string cx() => nameof(cx);
        public static string cY() => nameof(cY);
        public static string cy() => nameof(cy);
        public static string cZ() => nameof(cZ);
        public static string cz() => nameof(cz);
        public static string DA() => nameof(DA);
        public static string Da() => nameof(Da);
        public static string DB() => nameof(DB);
        public static string Db() => nameof(Db);
        public static string DC() => nameof(DC);
        public static string Dc() => nameof(Dc);
        public static string DD() => nameof(DD);
        public static string Dd() => nameof(Dd);
        public static string DL() => nameof(DL);
        public static string Dl() => nameof(Dl);
        public static string DM() => nameof(DM);
        public static string Dm() => nameof(Dm);
        public static string DN() => nameof(DN);
        public static string Dn() => nameof(Dn);
        public static string DO() => nameof(DO);
        public static string Do() => nameof(Do);
        public static string DP() => nameof(DP);
        public static string Dp() => nameof(Dp);
        public static string DQ() => nameof(DQ);
        public static string Dq() => nameof(Dq);
        public static string DR() => nameof(DR);
        public static string Dr() => nameof(Dr);
        public static string DS() => nameof(DS);
        public static string Ds() => nameof(Ds);
        public static string DT() => nameof(DT);
        public static string Dt() => nameof(Dt);
        public static string DU() => nameof(DU);
        public static string Du() => nameof(Du);
        public static string DV() => nameof(DV);
        public static string Dv() => nameof(Dv);
        public static string DW() => nameof(DW);
        public static string Dw() => nameof(Dw);
        public static string Dx() => nameof(Dx);
        public static string dy() => nameof(dy);
        public static string CI() => nameof(CI);
        public static string Ci() => nameof(Ci);
        public static string CJ() => nameof(CJ);
        public static string Cj() => nameof(Cj);
        public static string CK() => nameof(CK);
        public static string Ck() => nameof(Ck);
        public static string CL() => nameof(CL);
        public static string Cl() => nameof(Cl);
        public static string CM() => nameof(CM);
        public static string Cm() => nameof(Cm);
        public static string CN() => nameof(CN);
        public static string Cn() => nameof(Cn);
        public static string CO() => nameof(CO);
        public static string Co() => nameof(Co);
        public static string CP() => nameof(CP);
        public static string Cp() => nameof(Cp);
        public static string CQ() => nameof(CQ);
        public static string Cq() => nameof(Cq);
        public static string CR() => nameof(CR);
        public static string Cr() => nameof(Cr);
        public static string Cs() => nameof(Cs);
        public static string CT() => nameof(CT);
        public static string Ct() => nameof(Ct);
        public static string CU() => nameof(CU);
        public static string Cu() => nameof(Cu);
        public static string CV() => nameof(CV);
        public static string Cv() => nameof(Cv);
        public static string CW() => nameof(CW);
        public static string Cw() => nameof(Cw);
        public static string CX() => nameof(CX);
        public static string dk() => nameof(dk);
        public static string dL() => nameof(dL);
        public static string dl() => nameof(dl);
        public static string dM() => nameof(dM);
        public static string dm() => nameof(dm);
        public static string dN() => nameof(dN);
        public static string dn() => nameof(dn);
        public static string dO() => nameof(dO);
        public static string @do() => nameof(@do);
        public static string dP() => nameof(dP);
        public static string dp() => nameof(dp);
        public static string dQ() => nameof(dQ);
        public static string dq() => nameof(dq);
        public static string J() => nameof(J);
        public static string M() => nameof(M);
        public static string P() => nameof(P);
    }
}

namespace Zennetro.dz
{
    internal class fa : global::dz.fa
    {
    }
}

namespace Zennetro.Service
{
    internal static class StringTable
    {
        public static string D_ => nameof(D_);
        public static string D_Verdana => nameof(D_Verdana);
        public static string D_cabecalho4 => nameof(D_cabecalho4);
        public static string D_de => nameof(D_de);
        public static string D_pagina => nameof(D_pagina);
        public static string D_rdMarca => nameof(D_rdMarca);
        public static string D_System_Windows_Media_Imaging_BitmapImage => nameof(D_System_Windows_Media_Imaging_BitmapImage);
        public static string D_System_Windows_Media_UnknownBitmapImage => nameof(D_System_Windows_Media_UnknownBitmapImage);
        public static string D_open_new_type_waveaudio_alias_recsound => nameof(D_open_new_type_waveaudio_alias_recsound);
        public static string D_record_recsound => nameof(D_record_recsound);
        public static string D_save_recsound_ => nameof(D_save_recsound_);
        public static string D_close_recsound => nameof(D_close_recsound);
    }
}
