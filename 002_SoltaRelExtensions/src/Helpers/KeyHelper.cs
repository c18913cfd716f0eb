using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace SoltaRel.Extensions.Helpers
{
    /// <summary>
    /// 快捷键参数
    /// </summary>
    public class ShortcutsKeyDownArgs
    {
        public Key Key { get; set; }

        public ModifierKeys ModifierKeys { get; set; }

        /// <summary>
        /// Set by the handler to stop the key press going on to the focused element.
        /// </summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// 应用内快捷键：a key press on any window of the program that matches a registered
    /// combination calls its handler.
    /// </summary>
    public class KeyHelper
    {
        private static KeyHelper _default;
        public static KeyHelper Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new KeyHelper();
                }

                return _default;
            }
        }

        private readonly Dictionary<Tuple<Key, ModifierKeys>, ShortcutsKeyDownHandler> _handlers = new Dictionary<Tuple<Key, ModifierKeys>, ShortcutsKeyDownHandler>();
        private bool _classHandlerRegistered;

        /// <summary>
        /// 注册快捷键；同一组合再次注册时替换原处理程序
        /// </summary>
        public bool Register(ShortcutsKeyDownHandler handler, Key key, ModifierKeys modifiers)
        {
            if (handler == null)
            {
                return false;
            }
            if (!_classHandlerRegistered)
            {
                // A class handler sees the key press of every window before its elements do.
                EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnPreviewKeyDown));
                _classHandlerRegistered = true;
            }
            _handlers[Tuple.Create(key, modifiers)] = handler;
            return true;
        }

        /// <summary>
        /// 注销快捷键
        /// </summary>
        public bool Unregister(Key key, ModifierKeys modifiers)
        {
            return _handlers.Remove(Tuple.Create(key, modifiers));
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            ModifierKeys modifiers = Keyboard.Modifiers;
            if (!_handlers.TryGetValue(Tuple.Create(key, modifiers), out var handler))
            {
                return;
            }
            var args = new ShortcutsKeyDownArgs { Key = key, ModifierKeys = modifiers };
            handler(args);
            e.Handled = args.Handled;
        }
    }
}
