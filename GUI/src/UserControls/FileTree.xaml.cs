using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.IO;
using C1.WPF.PdfViewer;

namespace GUI.UserControls
{
    /// <summary>
    /// Interaction logic for FileTree.xaml
    /// </summary>
    public partial class FileTree : UserControl
    {
        private string root;
        public string Root { get { return root; } }
        /// <summary>
        /// Construct FileTree
        /// </summary>
        public FileTree(string root)
        {
            this.root = root;
            InitializeComponent();
            FillTree(root);
        }
        /// <summary>
        /// FIll Tree with Directories and Files
        /// </summary>
        /// <param name="rootdirectory"></param>
        private void FillTree(string rootdirectory)
        {
            // Builds the single top-level node for the root folder and fills its first level at
            // once, so the root shows its contents without a dummy child.
            TreeViewItem node = new TreeViewItem();
            node.Expanded += new RoutedEventHandler(node_Expanded);
            DirectoryInfo rootDirectoryInfo = new DirectoryInfo(rootdirectory);
            node.Header = rootDirectoryInfo.Name;
            node.Tag = rootdirectory;
            tvFiles.Items.Add(node);
            AddDirectoriesAndFiles(node, rootdirectory);
            // Listens to its own size changes here; the parent's size changes are hooked in
            // Loaded, since the parent is not known before the control is placed.
            SizeChanged += FileTree_SizeChanged;
            Loaded += FileTree_Loaded;
            UpdateLayout();
        }

        /// <summary>
        /// Called when Control Loaded; Adds eventhandlers to parent Element in order to update the Widht of the Content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FileTree_Loaded(object sender, RoutedEventArgs e)
        {
            ((DockPanel)this.Parent).SizeChanged += FileTree_SizeChanged;
        }
        /// <summary>
        /// Called when Size of Parent Element Changed; Updates the Widht of the Content
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FileTree_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Any failure while resizing is swallowed, including a parent that is not a DockPanel
            // or a parent that is still null.
            try
            {
                // Gives the viewer the parent's width minus the tree and 2 pixels, e.g. a 800 wide
                // panel with a 250 wide tree leaves 548.
                ccPDF.Width = ((DockPanel)this.Parent).ActualWidth - tvFiles.ActualWidth - 2;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Expand Treeview item on Expanded item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void node_Expanded(object sender, RoutedEventArgs e)
        {
            // Folder nodes carry their full path in Tag; only a node without a Tag falls back to
            // the Header, which must then be a path string or the cast throws.
            if (((TreeViewItem)sender).Tag != null)
            {
                //Replace dummy item with Subdirectories and Files if not available
                AddDirectoriesAndFiles((TreeViewItem)sender, (string)((TreeViewItem)sender).Tag);
            }
            else
            {
                //Replace dummy item using the Header when no Tag is set
                AddDirectoriesAndFiles((TreeViewItem)sender, (string)((TreeViewItem)sender).Header);
            }
        }
        /// <summary>
        /// Add Directories and Files to existing Node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="path"></param>
        private void AddDirectoriesAndFiles(TreeViewItem node, string path)
        {
            // Clearing first removes the empty dummy child that made the expand arrow appear.
            node.Items.Clear();
            // Unreadable folders end in the empty catch, so the node is left with whatever was
            // added before the failure, possibly nothing.
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(path);

                foreach (DirectoryInfo info in directoryInfo.GetDirectories())
                {
                    TreeViewItem directoryNode = new TreeViewItem();
                    //Add icons
                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;
                    System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                    img.Width = 16;
                    img.Height = 16;
                    BitmapImage imageSource = new BitmapImage();
                    imageSource.BeginInit();
                    imageSource.UriSource = new Uri("pack://application:,,,/ZentaLor;component/normal_folder.png");
                    imageSource.EndInit();
                    img.Source = imageSource;
                    //Add Label
                    Label label = new Label();
                    label.Content = info.Name;
                    //Add Label und Icons to Directory
                    stackPanel.Children.Add(img);
                    stackPanel.Children.Add(label);
                    
                    directoryNode.Header = stackPanel;
                    //Add Tag with FullName
                    directoryNode.Tag = info.FullName;
                    //Add Node expanded Eventhandler
                    directoryNode.Expanded += new RoutedEventHandler(node_Expanded);
                    //Add dummy node to enable Subnodes
                    directoryNode.Items.Add(new TreeViewItem());
                    //Add Node to parent Node
                    node.Items.Add(directoryNode);
                }
                // The extension test ignores case, so files ending in ".PDF" are listed too.
                foreach (FileInfo fileInfo in directoryInfo.EnumerateFiles())
                {
                    //Just add these files which are PDFs
                    if (fileInfo.Extension.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        TreeViewItem fileNode = new TreeViewItem();
                        //Add icons
                        StackPanel stackPanel = new StackPanel();
                        stackPanel.Orientation = Orientation.Horizontal;
                        System.Windows.Controls.Image img = new System.Windows.Controls.Image();
                        img.Width = 16;
                        img.Height = 16;
                        BitmapImage imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        imageSource.UriSource = new Uri("pack://application:,,,/ZentaLor;component/pdficon.jpg");
                        imageSource.EndInit();
                        img.Source = imageSource;
                        //Add Label
                        Label label = new Label();
                        label.Content = fileInfo.Name;
                        //Add Label und Icons to Directory
                        stackPanel.Children.Add(img);
                        stackPanel.Children.Add(label);
                        fileNode.Header = stackPanel;
                        //Add Doubleclick Event Handler
                        fileNode.MouseDoubleClick += new MouseButtonEventHandler(file_MouseDoubleClick);
                        //Add Tag with FullName
                        fileNode.Tag = fileInfo.FullName;
                        //Add Node to parent Node
                        node.Items.Add(fileNode);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The handler is detached whether or not loading succeeded, so each node loads at
                // most once and a failed folder stays empty until the tree is rebuilt.
                this.UpdateLayout();
                //Remove event Handler because no new data available
                node.Expanded -= new RoutedEventHandler(node_Expanded);
            }
        }
        /// <summary>
        /// Called when Treenode double clicked - displays PDF
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void file_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A new viewer replaces the previous one on every double-click; load errors are shown
            // to the user rather than thrown.
            try
            {
                //Show PDF
                C1PdfViewer viewer = new C1.WPF.PdfViewer.C1PdfViewer();
                //Load PDF and Display it
                viewer.LoadDocument(((TreeViewItem)sender).Tag.ToString());
                ccPDF.Content = viewer;
            }
            catch (Exception ex)
            {
                MessageBox.Show("cannot display PDF\n\n" + ex.Message.ToString());
            }
        }
    }
}
