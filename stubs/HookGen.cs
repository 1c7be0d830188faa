// Stand-in for MonoMod HookGen's On.* events: each stand-in method runs its hooks around its own body, the last hook added outermost, as HookGen does.
using System;
using global::Menu.Remix.MixedUI;

namespace On
{
    static class HookGen
    {
        internal static T Chain<H, T>(H hooks, T body, Func<H, T, T> wrap) where H : Delegate
        {
            if (hooks != null) foreach (H hook in hooks.GetInvocationList()) body = wrap(hook, body);
            return body;
        }
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static void RunOnModsInit(global::RainWorld self, orig_OnModsInit body) => HookGen.Chain(OnModsInit, body, (h, o) => s => h(o, s))(self);
    }
}

namespace On.Menu.Remix
{
    public static class ConfigContainer
    {
        public delegate void orig_ctor(global::Menu.Remix.ConfigContainer self, global::Menu.Menu menu, global::Menu.MenuObject owner);
        public delegate void hook_ctor(orig_ctor orig, global::Menu.Remix.ConfigContainer self, global::Menu.Menu menu, global::Menu.MenuObject owner);
        public static event hook_ctor ctor;
        internal static void Runctor(global::Menu.Remix.ConfigContainer self, global::Menu.Menu menu, global::Menu.MenuObject owner, orig_ctor body) => HookGen.Chain(ctor, body, (h, o) => (s, m, w) => h(o, s, m, w))(self, menu, owner);
    }

    public static class ConfigMenuTab
    {
        public static class ButtonManager
        {
            public delegate void orig__SetFocusPointers(global::Menu.Remix.ConfigMenuTab.ButtonManager self, global::Menu.Remix.ConfigMenuTab tab);
            public delegate void hook__SetFocusPointers(orig__SetFocusPointers orig, global::Menu.Remix.ConfigMenuTab.ButtonManager self, global::Menu.Remix.ConfigMenuTab tab);
            public static event hook__SetFocusPointers _SetFocusPointers;
            internal static void Run_SetFocusPointers(global::Menu.Remix.ConfigMenuTab.ButtonManager self, global::Menu.Remix.ConfigMenuTab tab, orig__SetFocusPointers body) => HookGen.Chain(_SetFocusPointers, body, (h, o) => (s, t) => h(o, s, t))(self, tab);
        }
    }

    public static class MenuModList
    {
        public delegate void orig_RefreshAllButtons(global::Menu.Remix.MenuModList self);
        public delegate void hook_RefreshAllButtons(orig_RefreshAllButtons orig, global::Menu.Remix.MenuModList self);
        public static event hook_RefreshAllButtons RefreshAllButtons;
        internal static void RunRefreshAllButtons(global::Menu.Remix.MenuModList self, orig_RefreshAllButtons body) => HookGen.Chain(RefreshAllButtons, body, (h, o) => s => h(o, s))(self);

        public delegate void orig_RefreshVisibleButtons(global::Menu.Remix.MenuModList self);
        public delegate void hook_RefreshVisibleButtons(orig_RefreshVisibleButtons orig, global::Menu.Remix.MenuModList self);
        public static event hook_RefreshVisibleButtons RefreshVisibleButtons;
        internal static void RunRefreshVisibleButtons(global::Menu.Remix.MenuModList self, orig_RefreshVisibleButtons body) => HookGen.Chain(RefreshVisibleButtons, body, (h, o) => s => h(o, s))(self);

        public static class ListButton
        {
            public delegate void orig_Update(global::Menu.Remix.MenuModList.ListButton self);
            public delegate void hook_Update(orig_Update orig, global::Menu.Remix.MenuModList.ListButton self);
            public static event hook_Update Update;
            internal static void RunUpdate(global::Menu.Remix.MenuModList.ListButton self, orig_Update body) => HookGen.Chain(Update, body, (h, o) => s => h(o, s))(self);
        }

        public static class ModButton
        {
            public delegate void orig_UpdateColor(global::Menu.Remix.MenuModList.ModButton self);
            public delegate void hook_UpdateColor(orig_UpdateColor orig, global::Menu.Remix.MenuModList.ModButton self);
            public static event hook_UpdateColor UpdateColor;
            internal static void RunUpdateColor(global::Menu.Remix.MenuModList.ModButton self, orig_UpdateColor body) => HookGen.Chain(UpdateColor, body, (h, o) => s => h(o, s))(self);

            public delegate void orig_Signal(global::Menu.Remix.MenuModList.ModButton self, UIfocusable uifocusable);
            public delegate void hook_Signal(orig_Signal orig, global::Menu.Remix.MenuModList.ModButton self, UIfocusable uifocusable);
            public static event hook_Signal Signal;
            internal static void RunSignal(global::Menu.Remix.MenuModList.ModButton self, UIfocusable uifocusable, orig_Signal body) => HookGen.Chain(Signal, body, (h, o) => (s, u) => h(o, s, u))(self, uifocusable);
        }
    }
}

namespace On.Menu.Remix.MixedUI
{
    public static class FocusMenuPointer
    {
        public delegate UIfocusable orig_GetPointed(global::Menu.Remix.MixedUI.FocusMenuPointer self, UIfocusable.NextDirection dir);
        public delegate UIfocusable hook_GetPointed(orig_GetPointed orig, global::Menu.Remix.MixedUI.FocusMenuPointer self, UIfocusable.NextDirection dir);
        public static event hook_GetPointed GetPointed;
        internal static UIfocusable RunGetPointed(global::Menu.Remix.MixedUI.FocusMenuPointer self, UIfocusable.NextDirection dir, orig_GetPointed body) => HookGen.Chain(GetPointed, body, (h, o) => (s, d) => h(o, s, d))(self, dir);
    }
}
