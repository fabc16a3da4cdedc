/*
 * Queues audio files dropped onto the list: GetAllDropFile turns the drop into file paths, and
 * dg_Drop passes each one in order to the AudioConvertViewModel.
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
    /// AudioConvertView.xaml 的交互逻辑
    /// </summary>
    public partial class AudioConvertView : UserControl
    {
        public AudioConvertView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Folders add only their top-level files, missing paths are skipped and duplicates are
        /// kept. Dropping folder A holding x.mp3 and sub\y.mp3 together with file z.wav gives
        /// A\x.mp3 then z.wav.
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
            // DataContext must be an AudioConvertViewModel; otherwise vm is null and the first
            // dropped file makes the call below fail.
            var vm = this.DataContext as ViewModel.AudioConvertViewModel;
            var files = GetAllDropFile(e);
            foreach (var item in files)
            {
                vm.AddAudioByDropDown(item);
            }

        }
    }
}
