/*
 * Swaps the dynamic fonts behind three shared NGUI fonts according to the app language, so labels
 * that use those UIFont assets show the new face.
 */
using UnityEngine;

/// <summary>
/// 언어별 폰트 교체
/// </summary>
public class UIFontLocale : MonoBehaviour {

    public Font font_normal;
    public Font font_bold;
    public Font font_extra;
    public Font font_meiryo;
    
    public UIFont ui_font_normal;
    public UIFont ui_font_bold;
    public UIFont ui_font_number;

    void Awake()
    {
    }

    public void SetChangeFont(AppLanguage language)
    {
        // Japanese uses font_meiryo for all three, numbers included.
        if (language == AppLanguage.JPN)
        {
            ui_font_normal.dynamicFont = font_meiryo;
            ui_font_bold.dynamicFont = font_meiryo;
            ui_font_number.dynamicFont = font_meiryo;
        }
        else if (language == AppLanguage.CHI || language == AppLanguage.TAI)
        {
            // CHI and TAI keep the normal and bold faces and show numbers in the bold face.
            ui_font_normal.dynamicFont = font_normal;
            ui_font_bold.dynamicFont = font_bold;
            ui_font_number.dynamicFont = font_bold;
        }
        else
        {
            // Every other language shows numbers in font_extra.
            ui_font_normal.dynamicFont = font_normal;
            ui_font_bold.dynamicFont = font_bold;
            ui_font_number.dynamicFont = font_extra;
        }
    }
}
