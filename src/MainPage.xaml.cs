using EltaLix.Configuration;
using EltaLix.View;
using EltaLix.ViewModel;


namespace EltaLix
{
    public partial class MainPage : Shell
    {
        LoginViewModel viewmodel;
        /// <summary>
        /// Shell for the app: starts with only Login, Main Menu and Help in the flyout, and shows
        /// the permission-gated sections after a successful login. The view model is kept so the
        /// click handlers can run its commands directly.
        /// </summary>
        public MainPage(LoginViewModel viewModel)
        {
            InitializeComponent();


            BindingContext = viewModel;
            this.viewmodel = viewModel;

            // Forces the dark theme for the whole app, whatever the device setting.
            Application.Current.UserAppTheme = AppTheme.Dark;

            //declare pages so people can't view just by url
            Routing.RegisterRoute("MainMenuView", typeof(MainMenuView));
            Routing.RegisterRoute("ItemListView", typeof(ItemListView));
            Routing.RegisterRoute("ItemDetailedView", typeof(ItemDetailedView));
            Routing.RegisterRoute("AddItemView", typeof(AddItemView));
            Routing.RegisterRoute("DepartmentListView", typeof(DepartmentListView));
            Routing.RegisterRoute("DepartmentDetailedView", typeof(DepartmentDetailedView));
            Routing.RegisterRoute("AddDepartmentView", typeof(AddDepartmentView));
            Routing.RegisterRoute("ScannerView", typeof(ScannerView));
            Routing.RegisterRoute("UserListView", typeof(UserListView));
            Routing.RegisterRoute("ReportView", typeof(ReportView));
            Routing.RegisterRoute("HelpView", typeof(HelpView));
            Routing.RegisterRoute("PermissionGroupListView", typeof(PermissionGroupListView));
            Routing.RegisterRoute("PermissionGroupDetailedView", typeof(PermissionGroupDetailedView));
            Routing.RegisterRoute("UserDetailedView", typeof(UserDetailedView));
            Routing.RegisterRoute("AddUserView", typeof(AddUserView));


            // Gated sections start hidden so nothing shows before login; the login handler shows
            // them again per permission.
            ItemsMainMenu.IsVisible = false;
            DepartmentsMainMenu.IsVisible = false;
            UsersMainMenu.IsVisible = false;
            PermissionGroupMainMenu.IsVisible = false;
            ReportsMainMenu.IsVisible = false;


            //let the config know the flyoutpage item of login, so we can update the title easier
            Config.LogInOutFlyOutPageItem = LoginMainMenu;
        }


        private async void Login_ClickedAsync(object sender, EventArgs e)
        {
            // Shows progress in the toolbar while the login command runs; it is cleared at the end
            // whether login succeeds or not.
            LoginToolBarText.Text = "Loading...";
            await viewmodel.LoginCommand.ExecuteAsync(null);

            //workaround because the app shell doesnt update the menu bindings for some reason

            //if log in sucessful, change the title
            if (Config.IsLoggedIn == true)
            {
                // Visibility is only ever set to true here. Sections a user lacks stay hidden
                // because logout, and the constructor, hide them all.
                switch (Config.CurrentPermissions.ViewItems)
                {
                    case true:
                        ItemsMainMenu.IsVisible = true;
                        break;

                    default:
                        break;
                }

                switch (Config.CurrentPermissions.ViewDepartments)
                {
                    case true:
                        DepartmentsMainMenu.IsVisible = true;
                        break;

                    default:
                        break;
                }

                switch (Config.CurrentPermissions.ViewUsers)
                {
                    case true:
                        UsersMainMenu.IsVisible = true;
                        break;

                    default:
                        break;
                }

                switch (Config.CurrentPermissions.ViewPermissionGroups)
                {
                    case true:
                        PermissionGroupMainMenu.IsVisible = true;
                        break;

                    default:
                        break;
                }

                switch (Config.CurrentPermissions.ViewReports)
                {
                    case true:
                        ReportsMainMenu.IsVisible = true;
                        break;

                    default:
                        break;
                }

                LoginMainMenu.Title = "Logout";

                // Users who can view items land on the items list; everyone else goes to the main
                // menu.
                if (Config.CurrentPermissions.ViewItems == true)
                {
                    Shell.Current.CurrentItem = ItemsMainMenu;
                }
                else
                {
                    Shell.Current.CurrentItem = MainMenuMainMenu;
                }
            }

            //reset the login command relay thing
            LoginToolBarText.Text = "";
        }

        private async void Logout_ClickedAsync(object sender, EventArgs e)
        {
            //get the rest of the token so its a new session of login if login again
            await viewmodel.LogoutCommand.ExecuteAsync(null);

            //workaround because the app shell doesnt update the menu bindings for some reason

            ItemsMainMenu.IsVisible = false;
            // Hides the same set of sections that login may show, so the next user starts from a
            // clean menu.
            DepartmentsMainMenu.IsVisible = false;
            UsersMainMenu.IsVisible = false;
            PermissionGroupMainMenu.IsVisible = false;
            ReportsMainMenu.IsVisible = false;
            LoginMainMenu.Title = "Login";
        }
        protected override void OnAppearing()
        {

            //initial configuration on first load to check and properly load in all the stores the person has manned

            try
            {
                //get the value from memory or create it if its not there. Always initialize it.
                Config.SelectedUrlIndex = Preferences.Get("URLIndex", 0);
                //0 would be unselected, so it would just default to the first thing in the array which is always base url
                if (Config.SelectedUrlIndex != 0)
                {
                    //goal is to reduce what it assigns so it doesnt just load already set urls from index 

                    if (Preferences.Get("URLName" + Config.SelectedUrlIndex.ToString(), null) != null)
                    {
                        // Both the name and the URL must be stored for the selected index before
                        // its URL is used; otherwise Config.Url keeps its current value.
                        if (Preferences.Get("URL" + Config.SelectedUrlIndex.ToString(), null) != null)
                        {
                            //get the value from memory or just set it to blank
                            Config.Url = Preferences.Get("URL" + Config.SelectedUrlIndex.ToString(), "");
                        }
                    }
                }

                //if the urls are blank (which shouldnt be possible because its part of rebuild url)
                if (Config.Urls.Count == 0 || Config.Url == "")
                {
                    //go back to default index position 0 when no saved url was loaded
                    if (Config.Url == "")
                        Config.SelectedUrlIndex = 0;

                    // Stored stores are read as numbered pairs "URLName1"/"URL1",
                    // "URLName2"/"URL2" and so on. The loop stops at the first index missing
                    // either key, so a gap hides every store after it. For example, with keys 1, 2
                    // and 4 set, only 1 and 2 are loaded.
                    bool Endofloop = false;
                    int StoreIndex = 1; //Store index 0 is the default
                    while (Endofloop == false)
                    {
                        var StoreName = Preferences.Get("URLName" + StoreIndex.ToString(), null);
                        var StoreURL = Preferences.Get("URL" + StoreIndex.ToString(), null);

                        if (StoreName != null && StoreURL != null)
                        {
                            Model.StoreUrl StoreInfo = new Model.StoreUrl()
                            {
                                StoreName = StoreName,
                                StoreURL = StoreURL,
                                StoreIndex = StoreIndex
                            };

                            //Check if it exists first, apparently this just duplicates it for some reason. to check url url.
                            if (!Config.Urls.Any(p => p.StoreURL == StoreInfo.StoreURL))
                            {
                                // Entries are matched by URL, so OnAppearing running again adds no
                                // duplicates, and two indexes sharing a URL keep only the first.
                                Config.Urls.Add(StoreInfo);
                            }

                            StoreIndex++;
                        }
                        else
                        {
                            //stop it.
                            Endofloop = true;
                        }
                    }


                    //if none of the stores made it in this point, its reasonable to assume account isnt linked
                    if (Config.Urls.Count == 0)
                    {
                        // No stored stores means nothing to pick, so the user is sent to the main
                        // menu.
                        Shell.Current.CurrentItem = MainMenuMainMenu;
                    }
                }




                //get the app title to be the store that is selected
                if (Config.SelectedUrlIndex != 0)
                {
                    // First() throws if no store has this index; the catch below then leaves the
                    // footer unchanged.
                    BottomText.Text = Config.Urls.Where(u => u.StoreIndex == Config.SelectedUrlIndex).First().StoreName + " | " + Config.PercentMobileVersion;
                }
                else
                {
                    BottomText.Text = "Select a store | " + Config.PercentMobileVersion;
                }
            }
            catch (Exception ex)
            {
                //Not Important
            }

            // Called even when the setup above fails, because that failure is swallowed.
            base.OnAppearing();
        }
        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            try
            {
                // Refreshes the footer on every navigation, so a store picked on another page
                // shows up here.
                if (Config.SelectedUrlIndex != 0)
                {
                    if (Config.Urls.Any(u => u.StoreIndex == Config.SelectedUrlIndex))
                    {
                        BottomText.Text = Config.Urls.Where(u => u.StoreIndex == Config.SelectedUrlIndex).First().StoreName + " | " + Config.PercentMobileVersion;
                    }
                    else
                    {
                        // A selected index with no matching store falls back to unselected. The
                        // footer keeps its old text until the next navigation.
                        Config.SelectedUrlIndex = 0;
                    }
                }
                else
                {
                    BottomText.Text = "Select a store | " + Config.PercentMobileVersion;
                }
            }
            catch (Exception ex)
            {
                //Not Important
            }
            base.OnNavigating(args);
        }

    }
}
