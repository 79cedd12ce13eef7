/*
 * A list control for file or folder paths. Dropped paths are accepted by a filter, kept unique and
 * sorted, and selected items are deleted through the Delete command. In folder mode only existing
 * folders pass; otherwise only existing files whose lowercase extension is contained in the
 * KDocExtension setting. A watermark text shows while the list is empty, two buttons take commands
 * from the owner, and enumerating the control yields the paths.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace KDPackageBuilder_MainApp
{
    /// <summary>
    /// Логика взаимодействия для PathnameListBox.xaml
    /// </summary>
    public partial class PathnameListBox : UserControl, IEnumerable<string>
    {
        #region Внешние свойства
            /// <summary>
            /// Picks the PathCanBeAdded filter: true accepts existing folders, false accepts
            /// existing files with a listed extension.
            /// </summary>
            public bool OnlyFolderList { get; set; } = false;
        #endregion

        #region Внутренние функции
            /// <summary>
            /// Проверка - можно ли добавлять объект с данным путем
            /// </summary>
            /// <param name="path"></param>
            /// <returns></returns>
            private bool PathCanBeAdded(string path)
            {
                bool result = false;

                if (OnlyFolderList)
                {
                    result = Directory.Exists(path);
                }
                else
                {
                    result = File.Exists(path);

                    if (result)
                    {
                        FileInfo fileInfo = new FileInfo(path);

                        // The extension is lowered before the lookup, so "Part.ABC" is checked as
                        // ".abc".
                        result = Properties.Settings.Default.KDocExtension.Contains(fileInfo.Extension.ToLower());
                    }
                }

                return result;
            }
        #endregion

        #region Обработчики событий
            private void DragEventHandler_PreviewDragOver(object sender, DragEventArgs e)
            {
                // Only file-drop data counts; any other dragged data gets the None effect.
                bool isFile = e.Data.GetDataPresent(DataFormats.FileDrop, true);

                if (isFile)
                {
                    string[] filePathnames = (string[])e.Data.GetData(DataFormats.FileDrop, true);

                    isFile = filePathnames.Length > 0;

                    if (isFile)
                    {
                        // Файлы удовлетворяющие фильтру присутствуют в списке?
                        foreach (var file in filePathnames)
                        {
                            isFile = PathCanBeAdded(file);

                            if (isFile)
                                break;
                        }
                    }
                }

                // Link as soon as one dropped path passes the filter, so a mixed drop is allowed
                // and the drop handler skips the rest.
                e.Effects = isFile ? DragDropEffects.Link : DragDropEffects.None;
                e.Handled = true;
            }

            private void DragEventHandler__PreviewDrop(object sender, DragEventArgs e)
            {
                // Only dropped paths that pass PathCanBeAdded are added, because Add does not
                // check the filter itself.
                string[] filePathnames = (string[])e.Data.GetData(DataFormats.FileDrop, true);

                foreach( var pathname in filePathnames)
                    if (PathCanBeAdded(pathname))
                        Add(pathname);

                e.Handled = true;
            }

            private void DeleteSelectedItems_Execute(object sender, ExecutedRoutedEventArgs e)
            {
                // Always removes the first selected item until none remain, because removing it
                // from Items also removes it from SelectedItems.
                while(listBox.SelectedItems.Count > 0)
                {
                    listBox.Items.Remove(listBox.SelectedItems[0]);
                }

                // The watermark follows the item count here and in Add.
                watermark.Visibility = IsEmpty ? Visibility.Visible : Visibility.Hidden;
            }

            private void DeleteSelectedItems_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                // Enables the delete button and the Delete key only while something is selected.
                e.CanExecute = (listBox.SelectedItems.Count > 0);
            }
        #endregion

        #region Внешние функции
            public PathnameListBox()
            {
                InitializeComponent();

                // The Delete command is bound on the whole control, which the delete button uses,
                // and again on the inner list box.
                this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, DeleteSelectedItems_Execute, DeleteSelectedItems_CanExecute));
                deleteButton.Command = ApplicationCommands.Delete;

                listBox.CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, DeleteSelectedItems_Execute, DeleteSelectedItems_CanExecute));
            }
	
            public bool OnlyLeftButtonMode
            {
                // The getter reports true only when the right button is collapsed.
                get => rightButton.Visibility == Visibility.Collapsed;
                set
                {
                    rightButton.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            public bool IsEmpty => !listBox.HasItems;

            public void Add(string pathname)
            {
                // A path already in the list is ignored, but the watermark is still refreshed.
                if(!listBox.Items.Contains(pathname))
                {
                    listBox.Items.Add(pathname);

                    // Sorting on the empty property name compares the items themselves, so paths
                    // stay in ascending string order as they are added.
                    listBox.Items.IsLiveSorting = true;
                    listBox.Items.SortDescriptions.Add(new SortDescription("", ListSortDirection.Ascending));
                }

                watermark.Visibility = IsEmpty ? Visibility.Visible : Visibility.Hidden;
            }
        
            public void Clear()
            {
                listBox.Items.Clear();
            }

            public string ListBox_ToolTip
            {
                get => listBox.ToolTip.ToString();
                set
                {
                    listBox.ToolTip = value;
                }
            }

            public string ListBox_Watermark
            {
                get => watermark.Text;
                set
                {
                    watermark.Text = value;
                }
            }

            public string LastPathname
            {
                get
                {
                    // Because items are sorted, this is the last path in sort order, not the last
                    // one added; it is null when the list is empty.
                    return IsEmpty ? null : listBox.Items[listBox.Items.Count - 1].ToString();
                }
            }

            public IEnumerator<string> GetEnumerator()
            {
                // Yields the string form of each item in display order.
                foreach(var item in listBox.Items)
                    yield return item.ToString();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public ICommand LeftButton_Command
            {
                get => leftButton.Command;
                set {leftButton.Command = value;}
            }

            public string LeftButton_Content
            {
                get => leftButton.Content.ToString();
                set {leftButton.Content = value;}
            }

            public string LeftButton_ToolTip
            {
                get => leftButton.ToolTip.ToString();
                set { leftButton.ToolTip = value; }
            }

            public ICommand RightButton_Command
            {
                get => rightButton.Command;
                set { rightButton.Command = value; }
            }

            public string RightButton_Content
            {
                get => rightButton.Content.ToString();
                set { rightButton.Content = value; }
            }

            public string RightButton_ToolTip
            {
                get => rightButton.ToolTip.ToString();
                set { rightButton.ToolTip = value; }
            }
        #endregion
    }
}
