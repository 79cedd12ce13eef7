using GuiElements.Localization.Provider;

namespace GuiElements.Utils
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Controls;

    /// <summary>
    /// Класс расширения для TextBlock, позволяющий выделить заданную подстроку
    /// путём подчёркивания её линией.
    ///
    /// Небольшие улучшения на основе https://social.msdn.microsoft.com/Forums/vstudio/en-US/f71ed8b9-890c-4efd-86c3-b97ccd5a81b9/highlight-text-in-textblock?forum=wpf.
    /// </summary>
    public static class TextBlockHighlighter
    {
        /// <summary>
        /// Свойство, позволяющее устанавливать / читать значение, указывающее о необходимости включения подсветки текста.
        /// </summary>
        public static readonly DependencyProperty IsHighlightEnabledProperty =
            DependencyProperty.RegisterAttached("IsHighlightEnabled", typeof(bool), typeof(TextBlockHighlighter), new PropertyMetadata(true, SelectText));

        /// <summary>
        /// Свойство, позволяющее устанавливать / читать текст, который необходимо "подсветить".
        /// </summary>
        public static readonly DependencyProperty HighlightProperty =
            DependencyProperty.RegisterAttached("Highlight", typeof(string), typeof(TextBlockHighlighter), new PropertyMetadata(SelectText));

        /// <summary>
        /// Свойство, позволяющее устанавливать / читать позицию в строке, с которой необходимо начинать подстветку.
        /// </summary>
        public static readonly DependencyProperty StartIndexProperty =
            DependencyProperty.RegisterAttached("StartIndex", typeof(int), typeof(TextBlockHighlighter), new PropertyMetadata(0, SelectText));

        /// <summary>
        /// Свойство, позволяющее устанавливать / читать значение, указывающее о то, что необходимо подсвечивать только первое вхождение искомой подстроки.
        /// </summary>
        public static readonly DependencyProperty OnlyFirstMatchProperty =
            DependencyProperty.RegisterAttached("OnlyFirstMatch", typeof(bool), typeof(TextBlockHighlighter), new PropertyMetadata(false, SelectText));

        /// <summary>
        /// Свойство, позволяющее устанавливать / читать кисть, используемую для подсветки текста.
        /// </summary>
        public static readonly DependencyProperty HighlightColorProperty =
            DependencyProperty.RegisterAttached("HighlightColor", typeof(Brush), typeof(TextBlockHighlighter), new PropertyMetadata(Brushes.Red, SelectText));

        /// <summary>
        /// Свойство, позволяющее устанавливать / читать значение прозрачности при подсветке текста.
        /// </summary>
        public static readonly DependencyProperty HighlightOpacityProperty =
            DependencyProperty.RegisterAttached("HighlightOpacity", typeof(double), typeof(TextBlockHighlighter), new PropertyMetadata(0.7, SelectText));

        /// <summary>
        /// Свойство, позволяющее устанавливать / читать кисть, используемую для определения цвета текста в подсвеченной строке.
        /// </summary>
        public static readonly DependencyProperty ForecolorProperty =
            DependencyProperty.RegisterAttached("Forecolor", typeof(Brush), typeof(TextBlockHighlighter), new PropertyMetadata(Brushes.Yellow, SelectText));

        /// <summary>
        /// Возвратить значение, указывающее о необходимости включения подсветки текста.
        /// </summary>
        /// <param name="obj">Объект, для которого запрашивается свойство.</param>
        /// <returns>Необходимо подключить подствеку.</returns>
        public static bool GetIsHighlightEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHighlightEnabledProperty);
        }

        /// <summary>
        /// Установить значение, указывающее о необходимости включения подсветки текста.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Необходимо подключить подсветку.</param>
        public static void SetIsHighlightEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHighlightEnabledProperty, value);
        }

        /// <summary>
        /// Возвратить текст, который необходимо "подсветить".
        /// </summary>
        /// <param name="obj">Объект, для которого запрашивается свойство.</param>
        /// <returns>Текст для подсветки.</returns>
        public static string GetHighlight(DependencyObject obj)
        {
            return (string)obj.GetValue(HighlightProperty);
        }

        /// <summary>
        /// Задать текст, который необходимо "подсветить".
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Текст для подсветки.</param>
        public static void SetHighlight(DependencyObject obj, string value)
        {
            obj.SetValue(HighlightProperty, value);
        }

        /// <summary>
        /// Возвратить позицию в строке, с которой необходимо начинать подстветку.
        /// </summary>
        /// <param name="obj">Объект, для которого запрашивается свойство.</param>
        /// <returns>Позиция в строке.</returns>
        public static int GetStartIndex(DependencyObject obj)
        {
            return (int)obj.GetValue(StartIndexProperty);
        }

        /// <summary>
        /// Задать позицию в строке, с которой необходимо начинать подстветку.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Позиция в строке.</param>
        public static void SetStartIndex(DependencyObject obj, int value)
        {
            obj.SetValue(StartIndexProperty, value);
        }

        /// <summary>
        /// Возвратить значение, указывающее о то, что необходимо подсвечивать только первое вхождение искомой подстроки.
        /// </summary>
        /// <param name="obj">Объект, для которого запрашивается свойство.</param>
        /// <returns>Значение, указывающее о то, что необходимо подсвечивать только первую совпавшую подстроку.</returns>
        public static bool GetOnlyFirstMatch(DependencyObject obj)
        {
            return (bool)obj.GetValue(OnlyFirstMatchProperty);
        }

        /// <summary>
        /// Задание значения, указывающего о то, что необходимо подсвечивать только первое вхождение искомой подстроки.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Необходимость подсветить только первую совпавшую подстроку.</param>
        public static void SetOnlyFirstMatch(DependencyObject obj, bool value)
        {
            obj.SetValue(OnlyFirstMatchProperty, value);
        }

        /// <summary>
        /// Возвратить кисть, используемую для подсветки текста.
        /// </summary>
        /// <param name="obj">Объект, для которого запрашивается свойство.</param>
        /// <returns>Кисть, которой подсвечен текст.</returns>
        public static Brush GetHighlightColor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(HighlightColorProperty);
        }

        /// <summary>
        /// Установка кисти, используемой для подсветки текста.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Кисть, которой подсвечен текст.</param>
        public static void SetHighlightColor(DependencyObject obj, Brush value)
        {
            obj.SetValue(HighlightColorProperty, value);
        }

        /// <summary>
        /// Возвратить значение прозрачности при подсветке текста.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <returns>Значение прозрачности.</returns>
        public static double GetHighlightOpacity(DependencyObject obj)
        {
            return (double)obj.GetValue(HighlightOpacityProperty);
        }

        /// <summary>
        /// Задание значения прозрачности при подсветке текста.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Значение прозрачности.</param>
        public static void SetHighlightOpacity(DependencyObject obj, double value)
        {
            obj.SetValue(HighlightOpacityProperty, value);
        }

        /// <summary>
        /// Возвращает кисть, используемую для определения цвета текста в подсвеченной строке.
        /// </summary>
        /// <param name="obj">Объект, для которого запрашивается свойство.</param>
        /// <returns>Кисть, используемая для закраски фона подсвеченной строки.</returns>
        public static Brush GetForecolor(DependencyObject obj)
        {
            return (Brush)obj.GetValue(ForecolorProperty);
        }

        /// <summary>
        /// Устанавливает кисть, используемую для определения цвета текста в подсвеченной строке.
        /// </summary>
        /// <param name="obj">Объект, для которого устанавливается свойство.</param>
        /// <param name="value">Кисть, используемая для закраски фона подсвеченной строки.</param>
        public static void SetForecolor(DependencyObject obj, Brush value)
        {
            obj.SetValue(ForecolorProperty, value);
        }

        /// <summary>
        /// Выделить текст.
        /// </summary>
        /// <param name="d">Ссылка на объект.</param>
        /// <param name="e">Аргументы, связанные с действием.</param>
        private static void SelectText(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Every attached property shares this callback, so changing any of them re-renders the
            // text; disabling highlight restores plain text.
            if (d != null && (bool)d.GetValue(IsHighlightEnabledProperty))
            {
                if (!(d is TextBlock))
                {
                    // Setting any of these properties on a non-TextBlock throws at the time it is
                    // set.
                    throw new InvalidOperationException("Only valid for TextBlock");
                }

                TextBlock txtBlock = d as TextBlock;

                // Text reflects the current Inlines, so re-running on already highlighted text
                // reads the combined plain string.
                string txt = txtBlock.Text;

                // Текст для подсветки.
                string highlight = (string)d.GetValue(HighlightProperty);

                // Позиция, с которой необходимо начинать подсветку.
                int startIndex = (int)d.GetValue(StartIndexProperty);

                bool onlyFirstMatch = (bool)d.GetValue(OnlyFirstMatchProperty);

                // Empty text, empty search text or a start index outside the text skip the update
                // and restore plain text if it was highlighted.
                if (!string.IsNullOrEmpty(txt) && !string.IsNullOrEmpty(highlight) && (startIndex >= 0) && (startIndex < txt.Length))
                {
                    // Позиция первого вхождения строки.
                    // DictionaryProvider.Instance.CurrentCultureInfo - если использовать CultureInfo.CurrentCulture, то происходит блокировка UI.
                    int pos1 = DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(txt, highlight, startIndex, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace);

                    // Есть совпадение
                    if (pos1 >= 0)
                    {
                        Brush forecolorBrush = d.GetValue(ForecolorProperty) as Brush;
                        TextDecoration underline = new TextDecoration();
                        underline.PenOffset = 1;
                        // The underline pen uses Forecolor; HighlightColor and HighlightOpacity
                        // are not read here.
                        underline.Pen = new Pen(forecolorBrush, 2);

                        // Inlines are rebuilt from scratch; clearing first prevents duplicated
                        // text.
                        txtBlock.Inlines.Clear();

                        while (pos1 >= 0)
                        {
                            // Each pass emits the plain prefix then the underlined match, then
                            // continues on the remainder.
                            Run selectedRun = new Run(txt.Substring(pos1, highlight.Length));
                            selectedRun.TextDecorations.Add(underline);

                            txtBlock.Inlines.AddRange(new Inline[]
                            {
                                new Run(txt.Substring(0, pos1)),
                                selectedRun,
                            });

                            // The rest of the string becomes the search text, so later positions
                            // are relative to it and StartIndex applies only to the first match.
                            txt = txt.Substring(pos1 + highlight.Length);

                            if (onlyFirstMatch)
                            {
                                pos1 = -1;
                            }
                            else
                            {
                                // Later searches start at 0 of the remainder; since highlight is
                                // non-empty, the remainder shrinks every pass and the loop ends.
                                pos1 = DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(txt, highlight, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace);
                            }
                        }

                        // The trailing text after the last match, possibly empty.
                        txtBlock.Inlines.Add(new Run(txt));
                    }
                    else
                    {
                        txtBlock.Inlines.Clear();
                        txtBlock.Inlines.Add(new Run(txt));
                    }
                }
                else
                {
                    ClearHighlight(txtBlock);
                }
            }
            else
            {
                ClearHighlight(d as TextBlock);
            }
        }

        /// <summary>
        /// Вернуть текст без подсветки, если он был разбит на части.
        /// </summary>
        /// <param name="txtBlock">Текстовый блок.</param>
        private static void ClearHighlight(TextBlock txtBlock)
        {
            if (txtBlock != null && txtBlock.Inlines.Count > 1)
            {
                string plain = txtBlock.Text;
                txtBlock.Inlines.Clear();
                txtBlock.Inlines.Add(new Run(plain));
            }
        }
    }
}
