using UnityEngine;

public class CatExpressions : Expressions
{

    
}
