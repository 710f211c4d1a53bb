/*
 * Serializable response holding an error string and two lists of prop and goods entries.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class PropConfig
{
    public string error;
    public List<PropInfor> result;
    public List<GoodsPropInfor> goods;
}
