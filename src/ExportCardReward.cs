/*
 * Serializable data row that only pairs an id with an sid.
 */
using System;

[Serializable]
public class ExportCardReward
{
    public int id;
    public int sid;
}
