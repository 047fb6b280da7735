/*
 * Adds or updates an inbound allow rule in the Windows firewall through late-bound COM calls. It
 * creates the firewall policy object and looks up the rule by name in its Rules collection. It
 * then either builds a new rule and adds it, or points the existing rule at the program and
 * enables it. A small Invoke helper routes every property get, property set and method call
 * through reflection.
 */
using System;
using System.IO;
using System.Reflection;

namespace GALVAFEN.Utils
{
    /// <summary>
    /// Windows防火墙：通过HNetCfg.FwPolicy2 COM对象（IDispatch后期绑定）为程序添加入站允许规则，免得防火墙弹出提示。
    /// 需要管理员权限，失败时抛出异常由调用方处理
    /// </summary>
    public static class FireWallHelper
    {
        private const int NET_FW_RULE_DIR_IN = 1;
        private const int NET_FW_ACTION_ALLOW = 1;
        private const int NET_FW_PROFILE2_ALL = 0x7FFFFFFF;

        /// <summary>
        /// 添加名为ruleName、允许exePath入站的规则；同名规则已存在时改为指向exePath并启用。程序不存在时不添加
        /// </summary>
        public static void NetFwAddApps(string ruleName, string exePath)
        {
            if (!File.Exists(exePath))
            {
                return;
            }

            // GetTypeFromProgID returns null when the class is not registered, which makes
            // CreateInstance throw. This and the other COM errors, apart from a missing rule,
            // propagate to the caller.
            object policy = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
            object rules = Invoke(policy, "Rules", BindingFlags.GetProperty);
            object rule = null;
            try
            {
                // 没有该名称的规则时Item抛出异常
                rule = Invoke(rules, "Item", BindingFlags.InvokeMethod, ruleName);
            }
            catch (Exception)
            {
            }

            if (rule == null)
            {
                rule = Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));
                Invoke(rule, "Name", BindingFlags.SetProperty, ruleName);
                Invoke(rule, "Direction", BindingFlags.SetProperty, NET_FW_RULE_DIR_IN);
                Invoke(rule, "Action", BindingFlags.SetProperty, NET_FW_ACTION_ALLOW);
                Invoke(rule, "Profiles", BindingFlags.SetProperty, NET_FW_PROFILE2_ALL);
                Invoke(rule, "ApplicationName", BindingFlags.SetProperty, exePath);
                Invoke(rule, "Enabled", BindingFlags.SetProperty, true);
                Invoke(rules, "Add", BindingFlags.InvokeMethod, rule);
            }
            else
            {
                // Only the path and the enabled flag change; the existing rule's direction, action
                // and profiles stay as they were.
                Invoke(rule, "ApplicationName", BindingFlags.SetProperty, exePath);
                Invoke(rule, "Enabled", BindingFlags.SetProperty, true);
            }
        }

        private static object Invoke(object target, string name, BindingFlags flags, params object[] args)
        {
            // On a COM object, GetType yields a generic COM wrapper type, and InvokeMember
            // dispatches the member by name through IDispatch.
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }
    }
}
