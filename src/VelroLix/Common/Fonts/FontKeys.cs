/*
 * Declares a serializable enum of font keys whose members take implicit integer values in
 * declaration order, from ArialRegular as 0 to TimesNewRoman as 31.
 */
using System;
using TMPro;
using UnityEngine;

namespace VelroLix.Common.Fonts
{
    [Serializable]
    public enum FontKeys
    {
        ArialRegular,
        ArialRegularShadowed,
        GeorgiaBold,
        GeorgiaBoldShadowed,
        Heinrich,
        HeinrichShadowed,
        Hermes,
        HermesShadowed,
        LiberationSansBold,
        LiberationSansRegular,
        LiberationSansRegularShadowed,
        MyriadProBold,
        MyriadProBoldItalic,
        MyriadProBoldShadowed,
        MyriadProRegular,
        MyriadProRegularShadowed,
        TahomaBold,
        TahomaBoldShadowed,
        TahomaRegular,
        TimesNewRomanBold,
        TimesNewRomanBoldShadowed,
        TimesNewRomanRegular,
        VerdanaBold,
        VerdanaBoldShadowed,
        VerdanaItalic,
        VerdanaRegular,
        /// <summary>
        /// This member follows VerdanaRegular (25), so it takes 26; inserting or reordering members
        /// shifts every later value and changes what any stored numbers resolve to.
        /// </summary>
        MyriadPro,
        Georgia,
        HermesFont,
        LiberationSans,
        TahomaCyr,
        TimesNewRoman,
    }
}
