// The delegate types the AE framework passes its callbacks as.
using UnityEngine;

namespace AE {

public delegate void voidEmpty();
public delegate void voidString(string s);
public delegate void voidInt(int i);
public delegate void voidTransform(Transform t);
public delegate void voidVoidEmpty(voidEmpty finalize);
public delegate bool boolDel();

} //ns
