/*
 * Queues files dropped onto the conversion list: GetAllDropFile turns the drop into file paths,
 * and dg_Drop passes each one in order to the ConvertPageViewModel.
 */
using FFMpegCore;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FormatFactory.View
{
    /// <summary>
    /// ConvertPage.xaml 的交互逻辑
    /// </summary>
    public partial class ConvertPage : UserControl
    {
        public ConvertPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Folders add only their top-level files, missing paths are skipped and duplicates are
        /// kept. Dropping folder B holding a.mp4 and sub\b.avi together with file c.png gives
        /// B\a.mp4 then c.png.
        /// </summary>
        private string[] GetAllDropFile(DragEventArgs e)
        {
            var files = new List<string>();
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var droppedFiles = e.Data.GetData(DataFormats.FileDrop) as string[];
                if (droppedFiles != null)
                {
                    foreach (var path in droppedFiles)
                    {
                        if (Directory.Exists(path))
                        {
                            files.AddRange(Directory.GetFiles(path));
                        }
                        if (File.Exists(path))
                        {
                            files.Add(path);
                        }
                    }
                }
            }
            return files.ToArray();
        }

        private void dg_Drop(object sender, DragEventArgs e)
        {
            // DataContext must be a ConvertPageViewModel; otherwise vm is null and the first
            // dropped file makes the call below fail.
            var vm = this.DataContext as ViewModel.ConvertPageViewModel;
            var files = GetAllDropFile(e);
            foreach (var item in files)
            {
                vm.AddFileByDropDown(item);
            }

        }
    }
}
