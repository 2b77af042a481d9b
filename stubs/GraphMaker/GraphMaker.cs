// Stand-in for the Graph Maker plug-in: the types that IWMG_Path_Finding names. Nothing in this
// project calls a member of them.
public class WMG_Node
{
}

public class WMG_Link
{
}
