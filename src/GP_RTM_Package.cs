/*
 * Declares the two RTM enums; both give 0 to the reliable kind and 1 to the unreliable one.
 */
using UnityEngine;

public enum GP_RTM_MessageType
{
    Reliable = 0,
    Unreliable = 1
}

public enum GP_RTM_PackageType
{
    RELIABLE = 0,       // 请求重发
    UNRELIABLE = 1      // 不请求重发
}
