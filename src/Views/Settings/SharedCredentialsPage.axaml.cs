/*
 * Click handlers on the shared credentials page hand their async work to FireAndForget.Run along
 * with their own name, so each click returns at once. New passes null to EditAsync, while Edit and
 * Delete pass the clicked button's DataContext as a SharedCredentialRow, which is null when that
 * cast fails.
 */
namespace VelaShell.Views.Settings;

using Avalonia.Controls;
using Avalonia.Interactivity;
using VelaShell.Services;
using VelaShell.ViewModels;

/// <summary>
/// VelaShell 共享凭据库页。
/// 顶部「搜索 + 新建记录」、列表每行支持 编辑/删除。
/// </summary>
public partial class SharedCredentialsPage : UserControl
{
	/// <summary>
	/// The constructor only calls InitializeComponent and sets up nothing else.
	/// </summary>
	public SharedCredentialsPage() => InitializeComponent();

	#region 事件处理

	/// <summary>新建记录（路由冒泡）。</summary>
	private void New_Click(object? sender, RoutedEventArgs e) =>
		FireAndForget.Run(() => EditAsync(null), nameof(New_Click));

	/// <summary>编辑行级记录。</summary>
	private void Edit_Click(object? sender, RoutedEventArgs e) =>
		FireAndForget.Run(() => EditAsync((sender as Button)?.DataContext as SharedCredentialRow), nameof(Edit_Click));

	/// <summary>删除行级记录。</summary>
	private void Delete_Click(object? sender, RoutedEventArgs e) =>
		FireAndForget.Run(() => DeleteAsync((sender as Button)?.DataContext as SharedCredentialRow), nameof(Delete_Click));

	#endregion
}
