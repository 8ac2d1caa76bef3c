// Stand-in for the AndroidRuntimePermissions plug-in: every permission answers granted.
public static class AndroidRuntimePermissions
{
    public enum Permission { Granted = 1 }

    /// <summary>
    /// Always Granted; the plug-in can deny or ask.
    /// </summary>
    public static Permission CheckPermission(string permission) { return Permission.Granted; }

    public static Permission[] RequestPermissions(params string[] permissions)
    {
        Permission[] result = new Permission[permissions.Length];
        for (int i = 0; i < result.Length; i++) result[i] = Permission.Granted;
        return result;
    }
}
