/*
 * Defines an empty marker attribute, usable only on fields, that Unity property drawers can key
 * on.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace MyBox {

	[AttributeUsage(AttributeTargets.Field)]
	public class AutoPropertyAttribute : PropertyAttribute {}
}
