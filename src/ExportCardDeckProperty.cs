using System;

/// <summary>
/// How a deck draws its numbers: colours are 0-255 channels (r* for white numbers, b* for the
/// others), px/py the number position, x/y its size.
/// </summary>
[Serializable]
public class ExportCardDeckProperty
{
    public int sid;
    public float rr;
    public float rg;
    public float rb;
    public float br;
    public float bg;
    public float bb;
    public float px;
    public float py;
    public int x;
    public int y;
    public int jqk;
    public int front;
    public int number;
    public int acard;
    public int nindex = 2;
    public float tenposx;
}
