// Part of the Android stand-in: what the phone's screen shows, as text, and where a finger lands on it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Android.StandIn
{
    static class ScreenReader
    {
        /// <summary>
        /// One thing on screen. Kind is what the screen calls it (label, button, entry, editor,
        /// image, row, pin, busy); a text inside a list row has no kind of its own: the row shows it.
        /// </summary>
        internal sealed class Item
        {
            public string Kind;
            public string Text;
            public string[] Keys = new string[0];
            public Element Element;
        }

        /// <summary>The page on top: the last popup, else the current page of the app's MainPage.</summary>
        public static Page Top(Xamarin.Forms.Application app)
        {
            var popups = PopupNavigation.PopupStack;
            if (popups.Count > 0)
                return popups[popups.Count - 1];
            var page = app?.MainPage;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
                page = navigation.CurrentPage;
            return page;
        }

        /// <summary>The page's type name, then one line for each visible thing, then the open alert.</summary>
        public static string Render(Page page, Alert alert)
        {
            var text = new StringBuilder();
            text.AppendLine(page == null ? "(no page)" : page.GetType().Name + (page is PopupPage ? " (popup)" : ""));
            if (page != null)
            {
                foreach (var item in Items(page).Where(i => i.Kind != null))
                    text.AppendLine(string.IsNullOrEmpty(item.Text) ? item.Kind : item.Kind + ": " + OneLine(item.Text));
            }
            if (alert != null)
                text.AppendLine("alert: " + alert);
            return text.ToString();
        }

        /// <summary>Every visible thing under the element, in the order of the page's tree.</summary>
        public static List<Item> Items(Element root)
        {
            var items = new List<Item>();
            Walk(root, items);
            return items;
        }

        /// <summary>The first item whose text is the given one; else the first that contains it, in any case.</summary>
        public static Item Find(IEnumerable<Item> items, string text)
        {
            var list = items.Where(i => i.Element != null).ToList();
            return list.FirstOrDefault(i => i.Keys.Contains(text))
                ?? list.FirstOrDefault(i => i.Keys.Any(k => k != null && k.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        /// <summary>
        /// Where a tap on the element lands: the nearest of it and its ancestors that takes a tap (a
        /// TapGestureRecognizer, a Button, a ListView row). Returns what the tap does.
        /// </summary>
        public static Action Tap(Element element, string text)
        {
            for (var e = element; e != null && !(e is Xamarin.Forms.Application); e = e.Parent)
            {
                if (e is Button button)
                {
                    // A tap on a disabled control, or inside a disabled parent, throws here, where
                    // on a phone it does nothing.
                    RequireEnabled(button, text);
                    return () =>
                    {
                        ((IButtonController)button).SendPressed();
                        ((IButtonController)button).SendReleased();
                        ((IButtonController)button).SendClicked();
                    };
                }
                if (e is View view)
                {
                    var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                    if (taps.Count > 0)
                    {
                        RequireEnabled(view, text);
                        return () => taps.ForEach(tap => tap.SendTapped(view));
                    }
                }
                if (e is Cell cell && cell.Parent is ListView list)
                {
                    if (!cell.IsEnabled)
                        throw new InvalidOperationException("\"" + text + "\" is not enabled.");
                    RequireEnabled(list, text);
                    return () => list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell);
                }
            }
            // On a phone a tap may land on something that reacts to nothing, and nothing happens;
            // here that is an error.
            throw new InvalidOperationException("Nothing takes a tap at \"" + text + "\".");
        }

        /// <summary>The visible Entry or Editor whose placeholder, x:Name or text is the given one.</summary>
        public static InputView Field(Page page, string field)
        {
            var inputs = Items(page).Select(i => i.Element).OfType<InputView>().Distinct().ToList();
            return inputs.FirstOrDefault(i => Placeholder(i) == field)
                ?? inputs.FirstOrDefault(i => IsNamed(i, field))
                ?? inputs.FirstOrDefault(i => i.Text == field)
                ?? throw new InvalidOperationException("No field \"" + field + "\" on " + page.GetType().Name + ".");
        }

        /// <summary>The first visible element of the given type on the page.</summary>
        public static T First<T>(Page page) where T : Element
        {
            return Visible(page).OfType<T>().FirstOrDefault()
                ?? throw new InvalidOperationException("No " + typeof(T).Name + " on " + page.GetType().Name + ".");
        }

        public static string LabelText(Label label)
        {
            if (label.FormattedText != null)
                return string.Concat(label.FormattedText.Spans.Select(s => s.Text));
            return label.Text;
        }

        public static string OneLine(string text)
        {
            return (text ?? "").Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        static void Walk(Element element, List<Item> items)
        {
            // Only IsVisible hides an element here. Unlike the phone's screen, things scrolled out
            // of view, clipped or covered by another view are still listed, in the order of the
            // logical tree rather than of position.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            switch (element)
            {
                case Label label:
                    Add(items, "label", LabelText(label), label);
                    break;
                case Button button:
                    Add(items, "button", button.Text ?? ImageName(button.ImageSource), button);
                    break;
                case Entry _:
                case Editor _:
                    var input = (InputView)element;
                    var placeholder = Placeholder(input);
                    items.Add(new Item
                    {
                        Kind = input is Entry ? "entry" : "editor",
                        Text = string.IsNullOrEmpty(placeholder) ? input.Text : placeholder + " = " + input.Text,
                        Keys = new[] { placeholder, input.Text },
                        Element = input
                    });
                    break;
                case Image image:
                    var name = ImageName(image.Source);
                    if (name != null)
                        items.Add(new Item { Kind = "image", Text = name, Keys = new[] { name, Path.GetFileNameWithoutExtension(name) }, Element = image });
                    break;
                case ActivityIndicator indicator:
                    if (indicator.IsRunning)
                        items.Add(new Item { Kind = "busy" });
                    break;
                case ListView list:
                    Rows(list, items);
                    return;
                case Map map:
                    // Pins are listed without an element, so Find never returns one and a pin
                    // cannot be tapped, unlike a marker on the phone's map.
                    foreach (var pin in map.Pins)
                        items.Add(new Item { Kind = "pin", Text = string.IsNullOrEmpty(pin.Address) ? pin.Label : pin.Label + " | " + pin.Address });
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Walk(child, items);
        }

        /// <summary>One row for each item of the list: the texts of the cell its template makes.</summary>
        static void Rows(ListView list, List<Item> items)
        {
            // Every item of the list gets a row here, where an Android ListView makes cells only
            // for the rows that fit on screen.
            var cells = list.TemplatedItems;
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                var parts = new List<Item>();
                if (cell is ViewCell viewCell && viewCell.View != null)
                    Walk(viewCell.View, parts);
                else if (cell is TextCell textCell)
                {
                    Add(parts, "label", textCell.Text, cell);
                    Add(parts, "label", textCell.Detail, cell);
                }
                var texts = parts.Where(p => p.Kind != "busy" && !string.IsNullOrEmpty(p.Text)).Select(p => p.Text);
                var row = string.Join(" | ", texts);
                items.Add(new Item { Kind = "row", Text = row, Keys = new[] { row }, Element = cell });
                foreach (var part in parts)
                {
                    part.Kind = null;
                    items.Add(part);
                }
            }
        }

        static void Add(List<Item> items, string kind, string text, Element element)
        {
            if (!string.IsNullOrEmpty(text))
                items.Add(new Item { Kind = kind, Text = text, Keys = new[] { text }, Element = element });
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
                foreach (var e in Visible(child))
                    yield return e;
        }

        static string ImageName(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file: return file.File;
                case UriImageSource uri: return uri.Uri?.ToString();
                default: return null;
            }
        }

        static string Placeholder(InputView input)
        {
            return (string)input.GetValue(InputView.PlaceholderProperty);
        }

        static bool IsNamed(Element element, string name)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (NameScope.GetNameScope(e)?.FindByName(name) == element)
                    return true;
            }
            return false;
        }

        static void RequireEnabled(Element element, string text)
        {
            for (var e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsEnabled)
                    throw new InvalidOperationException("\"" + text + "\" is not enabled.");
            }
        }
    }
}
