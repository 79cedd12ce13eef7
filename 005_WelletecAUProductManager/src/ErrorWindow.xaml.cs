using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Welletec.AU.ProductManager
{
    /// <summary>
    /// Сообщение установщика с его кнопками. Ответ пользователя записывается в
    /// ProductManagerControl.ReturnedValueResult.
    /// </summary>
    public partial class ErrorWindow : Window
    {
        private static readonly Dictionary<MessageResult, string> ButtonTexts = new Dictionary<MessageResult, string>
        {
            { MessageResult.OK, "ОК" }, { MessageResult.Cancel, "Отмена" }, { MessageResult.Abort, "Прервать" },
            { MessageResult.Retry, "Повторить" }, { MessageResult.Ignore, "Пропустить" }, { MessageResult.Yes, "Да" },
            { MessageResult.No, "Нет" }
        };

        private readonly ProductManagerControl m_owner;

        public ErrorWindow(ProductManagerControl owner, string productName, string message, MessageButtons buttons, MessageIcon icon)
        {
            InitializeComponent();
            m_owner = owner;
            Title = productName;
            HeaderText.Text = icon == MessageIcon.Warning || icon == MessageIcon.Exclamation ? "Предупреждение"
                : icon == MessageIcon.Information || icon == MessageIcon.Asterisk ? "Информация"
                : icon == MessageIcon.Question ? "Вопрос" : "Ошибка";
            MessageText.Text = message;

            MessageResult[] results = GetResults(buttons);
            // Closing the window without a button gives Cancel where the installer offers it,
            // otherwise the last button.
            m_owner.ReturnedValueResult = Array.IndexOf(results, MessageResult.Cancel) >= 0 ? MessageResult.Cancel : results[results.Length - 1];
            foreach (MessageResult result in results)
            {
                Button button = new Button { Content = ButtonTexts[result], MinWidth = 80, Margin = new Thickness(5, 0, 0, 0) };
                button.Click += (s, e) =>
                {
                    m_owner.ReturnedValueResult = result;
                    Close();
                };
                ButtonsPanel.Children.Add(button);
            }
        }

        private static MessageResult[] GetResults(MessageButtons buttons)
        {
            switch (buttons)
            {
                case MessageButtons.OKCancel:
                    return new[] { MessageResult.OK, MessageResult.Cancel };
                case MessageButtons.AbortRetryIgnore:
                    return new[] { MessageResult.Abort, MessageResult.Retry, MessageResult.Ignore };
                case MessageButtons.YesNoCancel:
                    return new[] { MessageResult.Yes, MessageResult.No, MessageResult.Cancel };
                case MessageButtons.YesNo:
                    return new[] { MessageResult.Yes, MessageResult.No };
                case MessageButtons.RetryCancel:
                    return new[] { MessageResult.Retry, MessageResult.Cancel };
                default:
                    return new[] { MessageResult.OK };
            }
        }
    }
}
