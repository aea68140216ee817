/*
 * TopData device models. MarcacaoService compares the InnerFace name with the configured model,
 * ignoring case, to choose date-based collection.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum Topdata
    {
        Bio = 0,
        InnerRepPlus = 1,
        InnerRepPlusV5 = 2,
        InnerPonto4 = 3,
        InnerFace = 4,
        InnerRepBio = 5,
        Henry = 6,
        FingerPrint = 7,
        iDFace = 8
    }
}
