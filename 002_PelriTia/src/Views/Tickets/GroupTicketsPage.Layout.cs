/*
 * Builds the group-tickets page in code: a refreshable list whose pull-to-refresh, appearing and
 * disappearing events run commands on a GroupTicketsViewModel read from the page's BindingContext.
 * InitializeComponent registers the page by name, builds the layout, then gives the list its card
 * template.
 */
using global::System;
using global::System.Collections.ObjectModel;
using global::CommunityToolkit.Maui.Behaviors;
using global::Microsoft.Maui.Controls;
using PelriTia.Models;
using PelriTia.Resources.StringResources;
using INameScope = global::Microsoft.Maui.Controls.Internals.INameScope;
using NameScope = global::Microsoft.Maui.Controls.Internals.NameScope;
namespace PelriTia.Views.Tickets {
    public partial class GroupTicketsPage : global::Microsoft.Maui.Controls.ContentPage
    {
        /// <summary>
        /// Holds this page so that cards can reach it by the registered name.
        /// </summary>
        private GroupTicketsPage CurrentPage;

        /// <summary>
        /// The layout, with each group drawn by GroupCardTemplate; the cards find the page's commands
        /// under the name "CurrentPage".
        /// </summary>
        private void InitializeComponent()
        {
            Title = AppResources.MenuGroupTickets;
            CurrentPage = this;
            var scope = new NameScope();
            NameScope.SetNameScope(this, scope);
            ((INameScope)scope).RegisterName(nameof(CurrentPage), this);

            BuildGroupTicketsLayout();
            ((CollectionView)((RefreshView)Content).Content).ItemTemplate = new DataTemplate(new GroupCardTemplate { parentValues = [this], pageScope = scope }.LoadDataTemplate);
        }

        private sealed partial class GroupCardTemplate
        {
            /// <summary>
            /// InitializeComponent fills parentValues with only the page and pageScope with the
            /// scope holding CurrentPage.
            /// </summary>
            internal object[] parentValues;
            internal INameScope pageScope, _scope23, _scope24;
        }

        private void BuildGroupTicketsLayout()
        {
            var appearingBehavior = new EventToCommandBehavior
            {
                EventName = nameof(Appearing)
            };
            // Behaviors do not inherit the page's BindingContext, so it is bound here; without it
            // the next command binding finds no view model.
            appearingBehavior.SetBinding(BindableObject.BindingContextProperty, static (ContentPage page) => page.BindingContext, source: this);
            appearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, static (GroupTicketsViewModel vm) => vm.OnAppearingCommand);
            Behaviors.Add(appearingBehavior);

            var disappearingBehavior = new EventToCommandBehavior
            {
                EventName = nameof(Disappearing)
            };
            disappearingBehavior.SetBinding(BindableObject.BindingContextProperty, static (ContentPage page) => page.BindingContext, source: this);
            disappearingBehavior.SetBinding(EventToCommandBehavior.CommandProperty, static (GroupTicketsViewModel vm) => vm.OnDisappearingCommand);
            Behaviors.Add(disappearingBehavior);

            var ticketsList = new CollectionView();
            ticketsList.SetBinding(ItemsView.ItemsSourceProperty, static (GroupTicketsViewModel vm) => vm.Items);

            var refreshView = new RefreshView
            {
                Content = ticketsList
            };
            // TwoWay lets a pull set IsRefreshing true and the view model set it false to stop the
            // spinner.
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, static (GroupTicketsViewModel vm) => vm.IsRefreshing, BindingMode.TwoWay);
            refreshView.SetBinding(RefreshView.CommandProperty, static (GroupTicketsViewModel vm) => vm.GetGroupTicketsCommand);

            // InitializeComponent casts Content to RefreshView and its Content to CollectionView,
            // so this nesting must stay.
            Content = refreshView;
        }
    }
}
