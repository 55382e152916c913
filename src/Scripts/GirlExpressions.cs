/*
 * Adds nothing to Expressions; only its type differs.
 */
using UnityEngine;

public class GirlExpressions : Expressions
{

   
}
