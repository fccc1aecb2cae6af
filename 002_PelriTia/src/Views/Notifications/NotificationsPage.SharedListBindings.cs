/*
 * Binds the notifications page to a SharedListViewModel once it is assigned as the binding
 * context. Each control receives its template model, message source or callback view model, and
 * dismiss and theme-state events are wired up. Only after all of that is the view model's repeater
 * reloaded.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using PelriTia.Models;
using PelriTia.Resources.Strings;
using PelriTia.ViewModels;

namespace PelriTia.Views.Notifications;

public partial class NotificationsPage : ContentPage
{
    public NotificationsPage()
    {
        Initialize();
    }
    #region -------------------- Overrides --------------------
    /// <summary>
    /// Событие присвоения контекста (вызывается после конструктора)
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        // Any other binding context type leaves the controls unbound, but the base handler still
        // runs.
        if (BindingContext is SharedListViewModel viewModel)
        {
            // Текст при отсутствии сообщений
            advContext.Model = TemplateModelList_DN.Instance.ByTemplate("NotificationsAdvert");
            // Список сообщений
            messageList.ItemsSource = viewModel.MessageList;
            // Заголовок списка
            messageList.HeaderContent = TemplateModelList_DN.Instance.ByTemplate("NotificationTitle");
            // Тема
            zActionBar.Model = TemplateModelList_DN.Instance.ByTemplate("PassengerTheme");
            messageList.Model = TemplateModelList_DN.Instance.ByTemplate("PassengerTheme");
            // Обратный вызов группы кнопок
            buttonGroup.CallbackService = viewModel.ButtonGroupVM;
            // Меню
            menuPanel.Model = TemplateModelList_DN.Instance.ByTemplate("PassengerMenu");
            menuPanel.CallbackService = viewModel.MenuPanelVM;
            RegisterCallbacks(viewModel);
            // This runs last, after the list source, models and callbacks are already in place.
            viewModel.ReloadRepeater();
        }
        base.OnBindingContextChanged();
    }
    #endregion
    #region -------------------- Methods --------------------
    /// <summary>
    /// One Dismissed event from listCloseReceivers reaches both the menu panel and the popup panel
    /// handlers, invoked in subscription order.
    /// </summary>
    void RegisterCallbacks(SharedListViewModel viewModel)
    {
        // Закрнуть меню
        listCloseReceivers.Dismissed += viewModel.MenuPanelVM.Dismissed;
        // Закрыть окна (без анимации)
        listCloseReceivers.Dismissed += viewModel.PopupPanelVM.Dismissed;
        foreach (var item in TemplateModelList_DN.Instance.AllByTemplate("PassengerTheme"))
        {
            // Each new state string from any PassengerTheme model is copied to both the action bar
            // and the message list, keeping them in the same state.
            item.StateChanged += (string state) => { zActionBar.ActualState = state; messageList.ActualState = state; };
        }
    }
    #endregion
}
