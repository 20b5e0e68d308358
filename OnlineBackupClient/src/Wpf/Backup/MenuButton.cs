using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GarneVio.Resources;

namespace GarneVio.Client.Wpf.Backup
{
    public class MenuButton : Button
    {
        public event EventHandler MapDriveClicked;

        /// <summary>
        /// Where the menu can be displayed.
        /// </summary>
        public enum Placement
        {
            Bottom = 0,
            Right = 1
        }

        /// <summary>
        /// Gets or sets where the menu can display
        /// </summary>
        public Placement MenuPlacement 
        {
            private get;
            set;
        }

        /// <summary>
        /// Inicialization of the UserControl.
        /// </summary>
        public MenuButton()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }
            Menu = new ContextMenu();
            AddMapDriveItem();
        }

        private void AddMapDriveItem()
        {
            var item = new MenuItem { Header = ResourceStrings.GetString("BTN_MAPDRIVE_NAME") };
            item.Click += (sender, eventArgs) =>
            {
                if (MapDriveClicked != null)
                { MapDriveClicked.Invoke(sender, eventArgs); }
            };
            Menu.Items.Add(item);
        }



        /// <summary>
        /// Adds a drive item to the menu.
        /// </summary>
        /// <param name="item"></param>
        public void AddDrive(MenuItem item)
        {
            Menu.Items.Add(item);
        }


        /// <summary>
        /// Responds to changes of the menu property.
        /// This contaisn the menu for the button.
        /// </summary>
        public ContextMenu Menu
        {
            get { return (ContextMenu) GetValue(MenuProperty); }
            set
            {
                SetValue(MenuProperty, value);
            }
        }


        /// <summary>
        /// The dependency property for an instance of MenuButton.
        /// </summary>
        public static DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu",
            typeof(ContextMenu), typeof(MenuButton),
            new PropertyMetadata(null, OnMenuChanged));



        /// <summary>
        /// Changed when the Menu property is changed.
        /// Sets the menus owner and the automatic Menu display
        /// of the button.
        /// </summary>
        private static void OnMenuChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            //Calls the instances handler.
            ((MenuButton)sender).OnMenuChanged();
        }

        /// <summary>
        /// The actual handler.
        /// </summary>
        private void OnMenuChanged()
        {
            //Manages the menu when it's changed.
            if (Menu != null)
            {
                //Makes the menu owned by this button.
                Menu.PlacementTarget = this;

                //Enables a button that is not a part of a menu to  drop it's own menu.
                Click += (a, b) =>
                {
                    //This works only for dropping down, mot contextual.
                    Menu.Placement = MenuPlacement == Placement.Right ? PlacementMode.Right : PlacementMode.Bottom;
                    Menu.IsOpen = true;
                };
            }
        }

        public void ClearDrives()
        {
            Menu.Items.Clear();
            AddMapDriveItem();
        }

        
    }
}
