/*
 * Component exposing a serialized, Inspector-editable list of name strings.
 */
using System.Collections.Generic;
using UnityEngine;
public class PropertyNames : MonoBehaviour
{
    public List<string> names;
}
