/*
 * Declares a serializable, reorderable array type whose elements are SingleLevel items.
 */
using UnityEngine;
using Malee;

[System.Serializable]
public class LevelsReordable : ReorderableArray<SingleLevel> { }
