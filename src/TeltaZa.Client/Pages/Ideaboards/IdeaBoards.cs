/*
 * Renders the idea board list page and handles every action taken on it. Boards are fetched from
 * the ideaboard HTTP API into activeBoards for one of three tabs at a time: own boards, suggested
 * boards or archived boards, chosen by the three *Active flags. Page number, page size, sort key
 * and search text go out as query values, and the x-pagination response header is parsed into
 * pageInfo for the pager. Event handlers change the component's fields and then call
 * RefreshBoards, which refetches for whichever tab is active and re-renders. Load runs at start
 * and again whenever the customer account changes, and creating, copying, archiving, deleting and
 * drag reordering each call the API and then reload the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TeltaZa.Client.Code;
using TeltaZa.Client.Shared;
using TeltaZa.Shared.Authorization;
using TeltaZa.Shared.Models.Account;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.IdeaBoard;
using TeltaZa.Shared.Models.Menus;
using TeltaZa.Shared.Models.Shared;

namespace TeltaZa.Client.Pages.Ideaboards
{
    /// <summary>
    /// Only authenticated users can reach this routed page. Load also needs a non-empty customer
    /// number before it fetches any boards.
    /// </summary>
    [Authorize]
    [Route("/IdeaBoards")]
    public class IdeaBoards : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Services supplied by dependency injection. The default! initialisers only quiet nullable
        /// warnings, because injection sets these properties before OnInitializedAsync runs.
        /// </summary>
        [Inject] Analytics analytics { get; set; } = default!;
        [Inject] IAuthorizationService authService { get; set; } = default!;
        [Inject] Blazored.Toast.Services.IToastService toastService { get; set; } = default!;
        [Inject] AppState _appState { get; set; } = default!;
        [Inject] NavigationManager navigationManager { get; set; } = default!;
        [Inject] AuthenticationStateProvider _authState { get; set; } = default!;
        /// <summary>
        /// Every request below uses a relative path such as /apis/ideaboard/..., which is resolved
        /// against this client's base address.
        /// </summary>
        [Inject] HttpClient _httpClient { get; set; } = default!;

        /// <summary>
        /// The render tree is built by hand instead of from Razor markup. Each sequence number is a
        /// fixed constant tied to its place in the source, and Blazor's diff uses it to match
        /// frames between renders. Inside loops the same numbers repeat for each item. A new frame
        /// should get a fresh number rather than reuse or shift existing ones; gaps in the
        /// numbering are harmless.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DocumentTitle>(0);
            builder.AddAttribute(1, "Title", "Idea Boards");
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");
            builder.AddMarkupContent(6, "<div class=\"col-sm-6 col-xs-12\"><h1>Idea Boards</h1></div>");
            // Submitting this form, with the GO button or by pressing Enter in the box, reloads
            // the active tab with the current boardSearch text. pageNum keeps its current value.
            builder.OpenElement(7, "form");
            builder.AddAttribute(8, "class", "col-sm-6 col-xs-12");
            builder.AddAttribute(9, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, RefreshBoards));
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "input-group search-box w-100");
            builder.AddMarkupContent(14, "<span class=\"input-group-text\"><i class=\"bi bi-search\"></i></span>");
            builder.OpenElement(15, "input");
            builder.AddAttribute(16, "type", "text");
            builder.AddAttribute(17, "class", "form-control");
            builder.AddAttribute(18, "placeholder", "Board Name, Style #, Material #, or Name");
            // Two-way binding: the field is formatted into value, the onchange binder writes the
            // typed text back into boardSearch, and SetUpdatesAttributeName tells the renderer
            // that the browser itself updates value.
            builder.AddAttribute(19, "value", BindConverter.FormatValue(boardSearch));
            builder.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => boardSearch = value, boardSearch));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(23, "<button class=\"btn btn-outline-secondary\" type=\"submit\">GO</button>");
            builder.CloseElement();
            builder.CloseElement();
            // Empty half-width column that pushes the Reset search link into the right-hand half
            // of the row.
            builder.AddMarkupContent(24, "<div class=\"col-6\"></div>");
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "col-6");
            builder.OpenElement(28, "a");
            builder.AddAttribute(29, "class", "pull-right reset-search");
            // Clears the search text and reloads the active tab; see ResetBoardSearch.
            builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetBoardSearch));
            builder.AddContent(32, "Reset search");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "row");
            builder.OpenElement(37, "nav");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "nav nav-tabs");
            builder.AddAttribute(41, "id", "nav-tab");

            builder.OpenElement(43, "button");
            // A tab is marked active when its flag is set. All three tabs are disabled while
            // anyBoardsLoading is true, which the Activate* methods set for the length of their
            // fetch.
            builder.AddAttribute(44, "class", $"nav-link fw-normal {(myBoardsActive ? "active" : "")} {(anyBoardsLoading ? "disabled" : "")}");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateMyBoards));
            builder.AddAttribute(46, "type", "button");
            builder.AddAttribute(47, "role", "tab");
            // The spinner shows only on the tab whose own loading flag is set, so during a switch
            // just the tab being loaded shows it.
            if (myBoardsLoading)
            {
                builder.AddMarkupContent(49, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>");
            }
            builder.AddMarkupContent(50, " My Boards ");
            builder.CloseElement();

            builder.OpenElement(52, "button");
            builder.AddAttribute(53, "class", $"nav-link fw-normal {(suggestedBoardsActive ? "active" : "")} {(anyBoardsLoading ? "disabled" : "")}");
            builder.AddAttribute(54, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateSuggestedBoards));
            if (suggestedBoardsLoading)
            {
                builder.AddMarkupContent(56, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>");
            }
            builder.AddMarkupContent(57, " Suggested Boards ");
            builder.CloseElement();

            builder.OpenElement(59, "button");
            builder.AddAttribute(60, "class", $"nav-link fw-normal {(archiveBoardsActive ? "active" : "")} {(anyBoardsLoading ? "disabled" : "")}");
            builder.AddAttribute(61, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ActivateArchiveBoards));
            if (archiveBoardsLoading)
            {
                builder.AddMarkupContent(63, "<span class=\"spinner-border spinner-border-sm\" role=\"status\" aria-hidden=\"true\"></span>");
            }
            builder.AddMarkupContent(64, " Archived Boards ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(66, "div");
            builder.AddAttribute(67, "class", "container text-center");
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "class", "row justify-content-end dd");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "col-auto");
            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "row");
            builder.AddMarkupContent(78, "<div class=\"col-auto\">Sort By:</div>");
            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "col-auto");
            builder.OpenElement(82, "select");
            builder.AddAttribute(83, "class", "form-select");
            // The oninput binder below stores the chosen key in sortBy. Browsers raise input
            // before change on a select, so ChangeSortBy already reads the new key when it runs.
            builder.AddAttribute(84, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ChangeSortBy));
            builder.AddAttribute(85, "value", BindConverter.FormatValue(sortBy));
            builder.AddAttribute(86, "oninput", EventCallback.Factory.CreateBinder(this, (string value) => sortBy = value, sortBy));
            builder.SetUpdatesAttributeName("value");
            // Each key, for example "DescAsc", is sent to the API as the Sort value, while the
            // paired text such as "A to Z" is what the user sees.
            foreach (var (key, value) in sortOptions)
            {
                builder.OpenElement(88, "option");
                builder.AddAttribute(89, "value", key);
                builder.AddContent(91, value);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "col-auto");
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "row");
            builder.AddMarkupContent(99, "<div class=\"col-auto\">View As:</div>");
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "col-auto btn-toolbar");
            builder.AddAttribute(102, "role", "toolbar");
            builder.OpenElement(104, "div");
            builder.AddAttribute(105, "class", "btn-group");
            builder.AddAttribute(106, "role", "group");
            // Both view buttons call the same ChangeView toggle. The active class marks the list
            // button when viewTiles is false and the grid button when it is true.
            builder.OpenElement(108, "button");
            builder.AddAttribute(109, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeView));
            builder.AddAttribute(110, "type", "button");
            builder.AddAttribute(111, "class", $"btn btn-outline-primary {(viewTiles ? "" : "active")}");
            builder.AddMarkupContent(113, "<i class=\"bi bi-list-ul\"></i>");
            builder.CloseElement();
            builder.OpenElement(115, "button");
            builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeView));
            builder.AddAttribute(117, "type", "button");
            builder.AddAttribute(118, "class", $"btn btn-outline-primary {(viewTiles ? "active" : "")}");
            builder.AddMarkupContent(120, "<i class=\"bi bi-grid-fill\"></i>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(122, "div");
            builder.AddAttribute(123, "class", "row d-flex justify-content-center");
            // The create-new entry is shown on the own and suggested tabs but not on the archived
            // tab. It has a tile form and a row form to match the current view.
            if (!archiveBoardsActive)
            {
                if (viewTiles)
                {
                    builder.OpenElement(125, "div");
                    builder.AddAttribute(126, "class", "card new-card col-sm-6 col-xs-12");
                    builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewOpen));
                    builder.AddAttribute(128, "style", "cursor:pointer;");
                    builder.AddMarkupContent(130, "<div><div class=\"bi bi-plus-circle-fill\"></div><strong>CREATE NEW IDEA BOARD</strong></div>");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(131, "div");
                    builder.AddAttribute(132, "class", "row new-board-row");
                    builder.AddAttribute(133, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewOpen));
                    builder.AddAttribute(134, "style", "cursor:pointer;");
                    builder.AddMarkupContent(136, "<div class=\"col-xs-12 col-sm-12 col-md-12 col-lg-12\"><span class=\"bi bi-plus-circle-fill\"></span>\n                    <span>CREATE NEW IDEA BOARD</span></div>");
                    builder.CloseElement();
                }
            }
            if (activeBoards is null)
            {
                builder.AddMarkupContent(137, "<p><em>Loading...</em></p>");
            }
            else
            {
                // List view: a table with one clickable row per board. In this view the archive
                // and delete choices open the page-level modals further down instead of inline
                // panels.
                if (!viewTiles)
                {
                    builder.OpenElement(138, "table");
                    builder.AddAttribute(139, "class", "table table-sm table-striped table-hover");
                    // There are two Last Updated headers. The first shows on large screens and the
                    // second below that size, matching the long-date and short-date cells rendered
                    // in each row.
                    builder.AddMarkupContent(141, "<thead><tr><th scope=\"col\">Idea Board Name</th>\n                        <th scope=\"col\" class=\"d-none d-lg-flex\">Last Updated</th>\n                        <th scope=\"col\" class=\"d-lg-none\">Last Updated</th>\n                        <th scope=\"col\">Items</th>\n                        <th></th></tr></thead>");
                    builder.OpenElement(142, "tbody");
                    foreach (var board in activeBoards)
                    {
                        builder.OpenElement(144, "tr");
                        builder.AddAttribute(145, "role", "button");
                        // Clicking a row opens the board. Each lambda captures that iteration's
                        // own board, because a C# foreach variable is new on every pass, so every
                        // row passes its own BoardId.
                        builder.AddAttribute(146, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToBoard(board.BoardId)));
                        // board.styles holds "can-drop" once HandleDragEnter has marked this board
                        // as a drop target. dragStyle is "draggable" only while the Custom sort is
                        // selected.
                        builder.AddAttribute(147, "class", $"{board.styles} {dragStyle}");
                        // draggable is the string "true" only under the Custom sort. dragOver is
                        // then the inline handler text "event.preventDefault();", which lets the
                        // element accept a drop in HTML drag and drop; when it is empty, the
                        // browser's default refuses drops.
                        builder.AddAttribute(148, "draggable", draggable);
                        builder.AddAttribute(149, "ondragover", dragOver);
                        builder.AddAttribute(150, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDragStart(board.BoardId)));
                        builder.AddAttribute(151, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDrop(board.BoardId)));
                        builder.AddAttribute(152, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDragEnter(board.BoardId)));

                        builder.OpenElement(154, "th");
                        builder.AddAttribute(155, "scope", "row");
                        builder.AddAttribute(156, "class", "align-middle");
                        builder.AddContent(158, board.BoardTitle);
                        builder.CloseElement();
                        builder.OpenElement(160, "td");
                        builder.AddAttribute(161, "class", "d-none d-lg-table-cell align-middle");
                        builder.AddContent(163, board.UpdateDate.ToLongDateString());
                        builder.CloseElement();
                        builder.OpenElement(165, "td");
                        builder.AddAttribute(166, "class", "d-lg-none align-middle");
                        builder.AddContent(168, board.UpdateDate.ToShortDateString());
                        builder.CloseElement();
                        builder.OpenElement(170, "td");
                        builder.AddAttribute(171, "class", "align-middle");
                        // ItemCount is nullable, and null is shown as 0.
                        builder.AddContent(173, board.ItemCount ?? 0);
                        builder.CloseElement();
                        builder.OpenElement(175, "td");
                        // Copy is offered on the own and suggested tabs, but not on the archived
                        // tab.
                        if (!archiveBoardsActive)
                        {
                            builder.OpenElement(177, "button");
                            builder.AddAttribute(178, "type", "button");
                            builder.AddAttribute(179, "class", "btn btn-default btn-xs");
                            builder.AddAttribute(180, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCopyClick(board.BoardId)));
                            // Stopping propagation keeps this button's click from also reaching
                            // the row's onclick, which would navigate to the board.
                            builder.AddEventStopPropagationAttribute(181, "onclick", true);
                            builder.AddAttribute(182, "title", "Copy");
                            builder.AddMarkupContent(184, "<span class=\"bi bi-files\"></span>");
                            builder.CloseElement();
                        }
                        // The archive-or-delete button shows on the own and archived tabs. On the
                        // suggested tab it shows only when isIBAdmin was granted in Load.
                        if (!suggestedBoardsActive || isIBAdmin)
                        {
                            builder.OpenElement(185, "button");
                            builder.AddAttribute(186, "type", "button");
                            builder.AddAttribute(187, "class", "btn btn-default btn-xs");
                            builder.AddAttribute(188, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTrashClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(189, "onclick", true);
                            builder.AddAttribute(190, "title", "Archive or Delete");
                            builder.AddMarkupContent(192, "<span class=\"bi bi-trash3-fill\"></span>");
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (viewTiles)
                {
                    // Tile view: one card per board. The card body switches between the inline
                    // archive/delete panel, the delete confirmation and the image strip, based on
                    // flags stored on each board object.
                    foreach (var board in activeBoards)
                    {
                        builder.OpenElement(193, "div");
                        builder.AddAttribute(194, "class", $"card col-sm-6 col-xs-12 {board.styles} {dragStyle}");
                        builder.AddAttribute(195, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToBoard(board.BoardId)));
                        builder.AddAttribute(196, "draggable", draggable);
                        builder.AddAttribute(197, "style", "cursor:pointer;");
                        builder.AddAttribute(198, "ondragover", dragOver);
                        builder.AddAttribute(199, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDragStart(board.BoardId)));
                        builder.AddAttribute(200, "ondrop", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDrop(board.BoardId)));
                        builder.AddAttribute(201, "ondragenter", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDragEnter(board.BoardId)));

                        builder.OpenElement(203, "div");
                        builder.AddAttribute(204, "class", "card-header");
                        // A drag that starts in the header records the same board id as the card's
                        // own ondragstart, so it does not matter where the drag begins.
                        builder.AddAttribute(205, "ondragstart", EventCallback.Factory.Create<DragEventArgs>(this, () => HandleDragStart(board.BoardId)));
                        builder.OpenElement(207, "strong");
                        builder.AddContent(209, board.BoardTitle);
                        builder.CloseElement();
                        if (!archiveBoardsActive)
                        {
                            builder.OpenElement(210, "button");
                            builder.AddAttribute(211, "class", "btn board-btn");
                            builder.AddAttribute(212, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnCopyClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(213, "onclick", true);
                            builder.AddAttribute(214, "title", "Copy");
                            builder.AddMarkupContent(216, "<span class=\"bi bi-files\"></span>");
                            builder.CloseElement();
                        }
                        if (!suggestedBoardsActive || isIBAdmin)
                        {
                            builder.OpenElement(217, "button");
                            builder.AddAttribute(218, "class", "btn board-btn");
                            builder.AddAttribute(219, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnTrashClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(220, "onclick", true);
                            builder.AddAttribute(221, "title", "Archive or Delete");
                            builder.AddMarkupContent(223, "<span class=\"bi bi-trash3-fill\"></span>");
                            builder.CloseElement();
                        }
                        builder.AddMarkupContent(224, "<br>");
                        // The Updated line is hidden while either inline panel is open on this
                        // card.
                        if (!board.showArchiveDelete && !board.showDeleteConfirm)
                        {
                            builder.OpenElement(225, "span");
                            builder.AddAttribute(226, "class", "tiny-text");
                            builder.AddContent(228, "Updated: ");
                            builder.AddContent(229, board.UpdateDate);
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.OpenElement(231, "div");
                        builder.AddAttribute(232, "class", "card-body");
                        // showArchiveDelete is toggled by OnTrashClick, and showDeleteConfirm is
                        // set by OnDeleteClick. Both are cleared by OnDeleteCancelClick, and both
                        // live on the board object, so a refetch of the list resets them.
                        if (board.showArchiveDelete)
                        {
                            builder.OpenElement(234, "div");
                            builder.AddAttribute(235, "class", "delete-box col-xs-12");
                            builder.OpenElement(237, "div");
                            builder.AddAttribute(238, "class", "col-xs-12");
                            builder.OpenElement(240, "button");
                            builder.AddAttribute(241, "class", "btn btn-secondary btn-sm form-control");
                            builder.AddAttribute(242, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnArchiveClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(243, "onclick", true);
                            // The same button reads Archive on the own and suggested tabs and
                            // Unarchive on the archived tab. OnArchiveClick flips the board's
                            // Archive value in either case.
                            builder.AddContent(245, archiveBoardsActive ? "Unarchive" : "Archive");
                            builder.CloseElement();
                            builder.AddContent(247, archiveBoardsActive ? "Retrieve board." : "Hide and retrieve at any time.");
                            builder.CloseElement();
                            builder.OpenElement(249, "div");
                            builder.AddAttribute(250, "class", "col-xs-12");
                            builder.OpenElement(252, "button");
                            builder.AddAttribute(253, "class", "btn btn-primary btn-sm form-control");
                            builder.AddAttribute(254, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(255, "onclick", true);
                            builder.AddContent(257, "Delete");
                            builder.CloseElement();
                            builder.AddMarkupContent(258, "\n                                    Deleting cannot be undone.\n                                ");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else if (board.showDeleteConfirm)
                        {
                            builder.OpenElement(259, "div");
                            builder.AddAttribute(260, "class", "delete-box confirm col-xs-12");
                            builder.AddMarkupContent(262, "<div class=\"col-xs-12\"><span class=\"delete-header\">This idea board will be permanently deleted.</span>\n                                    <span class=\"delete-text\">Are you sure you want to delete this board? Any previously shared boards will also be deleted. This action cannot be undone.</span></div>");
                            builder.OpenElement(263, "div");
                            builder.AddAttribute(264, "class", "col-xs-12");
                            builder.OpenElement(266, "button");
                            builder.AddAttribute(267, "class", "btn btn-secondary btn-sm form-control");
                            builder.AddAttribute(268, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteCancelClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(269, "onclick", true);
                            builder.AddContent(271, "Cancel");
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.OpenElement(273, "div");
                            builder.AddAttribute(274, "class", "col-xs-12");
                            builder.OpenElement(276, "button");
                            builder.AddAttribute(277, "class", "btn btn-primary btn-sm form-control");
                            builder.AddAttribute(278, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteConfirmClick(board.BoardId)));
                            builder.AddEventStopPropagationAttribute(279, "onclick", true);
                            builder.AddContent(281, "Delete");
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(282, "div");
                            builder.AddAttribute(283, "class", "row board-images");
                            // With a nullable ItemCount, a null count makes this comparison false,
                            // so a board with no count shows no images.
                            if (board.ItemCount > 0)
                            {
                                // Images is a comma-separated list, and only its first three
                                // entries are shown. For example, "a,b,c,d" gives a, b and c,
                                // while "a,,b" gives a placeholder in the middle slot because
                                // GetImageUrl maps an empty name to the coming-soon image.
                                foreach (var img in board.Images.Split(",").Take(3))
                                {
                                    builder.OpenElement(285, "div");
                                    builder.AddAttribute(286, "class", "col-4");
                                    builder.OpenElement(288, "img");
                                    builder.AddAttribute(289, "style", "max-width:200px;");
                                    builder.AddAttribute(290, "src", GetImageUrl(img));
                                    builder.CloseElement();
                                    builder.CloseElement();
                                }
                            }
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        // The item-count footer, like the Updated line, is hidden while an inline
                        // panel is open.
                        if (!board.showArchiveDelete && !board.showDeleteConfirm)
                        {
                            builder.OpenElement(292, "div");
                            builder.AddAttribute(293, "class", "card-footer tiny-text");
                            builder.OpenElement(295, "span");
                            builder.AddContent(297, board.ItemCount ?? 0);
                            builder.AddContent(298, " Items");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                    }
                }
            }
            builder.CloseElement();

            builder.OpenElement(300, "div");
            builder.AddAttribute(301, "class", "text-center");
            builder.OpenElement(303, "button");
            builder.AddAttribute(304, "type", "button");
            // The first and previous buttons take an extra class from pageInfo.HasPreviousTxt, and
            // next and last take one from HasNextTxt. Both values come from the x-pagination
            // header parsed by the Refresh* methods.
            builder.AddAttribute(305, "class", $"btn btn-default btn-xs {pageInfo.HasPreviousTxt}");
            builder.AddAttribute(306, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FirstPage));
            builder.AddMarkupContent(308, "<span class=\"bi bi-skip-backward\" aria-hidden=\"true\"></span> first\n    ");
            builder.CloseElement();
            builder.OpenElement(310, "button");
            builder.AddAttribute(311, "type", "button");
            builder.AddAttribute(312, "class", $"btn btn-default btn-xs {pageInfo.HasPreviousTxt}");
            builder.AddAttribute(313, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, PrevPage));
            builder.AddMarkupContent(315, "<span class=\"bi bi-skip-start\" aria-hidden=\"true\"></span> previous\n    ");
            builder.CloseElement();
            builder.OpenElement(317, "span");
            // pageInfo.Range is the display text for the records on this page, as supplied in the
            // pagination header.
            builder.AddContent(319, pageInfo.Range);
            builder.CloseElement();
            builder.OpenElement(321, "button");
            builder.AddAttribute(322, "type", "button");
            builder.AddAttribute(323, "class", $"btn btn-default btn-xs {pageInfo.HasNextTxt}");
            builder.AddAttribute(324, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NextPage));
            builder.AddMarkupContent(326, "\n        next <span class=\"bi bi-skip-end\" aria-hidden=\"true\"></span>");
            builder.CloseElement();
            builder.OpenElement(328, "button");
            builder.AddAttribute(329, "type", "button");
            builder.AddAttribute(330, "class", $"btn btn-default btn-xs {pageInfo.HasNextTxt}");
            builder.AddAttribute(331, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LastPage));
            builder.AddMarkupContent(333, "\n        last <span class=\"bi bi-skip-forward\" aria-hidden=\"true\"></span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(335, "div");
            builder.AddAttribute(336, "class", "text-center");
            builder.OpenElement(338, "span");
            builder.AddMarkupContent(340, "Items per page: \n        ");
            builder.OpenElement(341, "select");
            builder.AddAttribute(342, "class", "input-xs");
            // The oninput binder sets pageSize first and then onchange runs RefreshBoards with the
            // new size. pageNum is not reset.
            builder.AddAttribute(343, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, RefreshBoards));
            builder.AddAttribute(344, "value", BindConverter.FormatValue(pageSize));
            builder.AddAttribute(345, "oninput", EventCallback.Factory.CreateBinder(this, (int value) => pageSize = value, pageSize));
            builder.SetUpdatesAttributeName("value");
            foreach (var size in pageOptions)
            {
                builder.OpenElement(347, "option");
                builder.AddAttribute(348, "value", size);
                builder.AddContent(350, size);
                builder.CloseElement();
            }
            // The All option requests a page size of 1000 instead of a value from pageOptions.
            builder.OpenElement(351, "option");
            builder.AddAttribute(352, "value", "1000");
            builder.AddContent(354, "All");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The new-board dialog is shown and hidden only through showNewBoard. The modal
            // classes, including d-block, force it visible whenever it is rendered.
            if (showNewBoard)
            {
                builder.OpenElement(355, "div");
                builder.AddAttribute(356, "class", "modal fade show d-block");
                builder.AddAttribute(357, "tabindex", "-1");
                builder.AddAttribute(358, "role", "dialog");
                builder.OpenElement(360, "div");
                builder.AddAttribute(361, "class", "modal-dialog  modal-dialog-centered");
                builder.AddAttribute(362, "role", "document");
                builder.OpenElement(364, "div");
                builder.AddAttribute(365, "class", "modal-content");
                builder.OpenElement(367, "div");
                builder.AddAttribute(368, "class", "modal-header");
                builder.AddMarkupContent(370, "<div class=\"col-6\"><h5 class=\"modal-title\">New Idea Board</h5></div>");
                builder.OpenElement(371, "div");
                builder.AddAttribute(372, "class", "col-6");
                builder.OpenElement(374, "button");
                builder.AddAttribute(375, "type", "button");
                builder.AddAttribute(376, "class", "close float-end");
                builder.AddAttribute(377, "data-dismiss", "modal");
                builder.AddAttribute(378, "aria-label", "Close");
                builder.AddAttribute(379, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewClose));
                builder.AddMarkupContent(381, "<span aria-hidden=\"true\">&times;</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(383, "div");
                builder.AddAttribute(384, "class", "modal-body");
                builder.OpenElement(386, "div");
                builder.AddAttribute(387, "class", "row form-inline");
                // newBoardError is set only by OnNewCreate when the name matches a board already
                // on the list, and OnNewOpen clears it.
                if (!string.IsNullOrEmpty(newBoardError))
                {
                    builder.OpenElement(389, "div");
                    builder.AddAttribute(390, "class", "col-12 alert-danger");
                    builder.AddContent(392, newBoardError);
                    builder.CloseElement();
                }
                builder.OpenElement(393, "div");
                builder.AddAttribute(394, "class", "col-xs-12 col-sm-12");
                builder.AddContent(396, "Create New: ");
                builder.OpenElement(397, "input");
                builder.AddAttribute(398, "class", "form-control");
                builder.AddAttribute(399, "type", "text");
                // maxlength limits the name to 32 characters in the browser only. OnNewCreate does
                // not check the length.
                builder.AddAttribute(400, "maxlength", "32");
                builder.AddAttribute(401, "placeholder", "Name Your New Idea Board");
                builder.AddAttribute(402, "value", BindConverter.FormatValue(newBoardName));
                builder.AddAttribute(403, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => newBoardName = value, newBoardName));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                // The copy picker appears only when copyBoards holds more than one board. With
                // exactly one board on the current tab and page, no picker is rendered.
                if (activeBoards != null && copyBoards.Count > 1)
                {
                    // The OR divider shows only while no copy source is chosen. It is hidden once
                    // a source is picked, including when OnCopyClick preselects one.
                    if (copyBoardId == 0)
                    {
                        builder.AddMarkupContent(405, "<div class=\"col-xs-5 col-sm-5 short-line\"></div>");
                        builder.AddMarkupContent(406, "<div class=\"col-xs-2 col-sm-2 text-center\">OR</div>\n                                <div class=\"col-xs-5 col-sm-5 short-line\"></div>");
                    }

                    builder.OpenElement(407, "div");
                    builder.AddAttribute(408, "class", "col-xs-12 col-sm-12");
                    builder.AddMarkupContent(410, "Copy from: \n                                ");
                    builder.OpenElement(411, "select");
                    builder.AddAttribute(412, "class", "form-control");
                    builder.AddAttribute(413, "value", BindConverter.FormatValue(copyBoardId));
                    // The binder parses the selected option's value into copyBoardId. The Select
                    // option's "0" means a blank new board, and any other value is a source
                    // BoardId.
                    builder.AddAttribute(414, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => copyBoardId = value, copyBoardId));
                    builder.SetUpdatesAttributeName("value");
                    builder.OpenElement(416, "option");
                    builder.AddAttribute(417, "value", "0");
                    builder.AddContent(419, "Select");
                    builder.CloseElement();
                    foreach (var board in copyBoards)
                    {
                        builder.OpenElement(420, "option");
                        builder.AddAttribute(421, "value", board.BoardId);
                        builder.AddContent(423, board.BoardTitle);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(425, "div");
                builder.AddAttribute(426, "class", "modal-footer");
                builder.OpenElement(428, "button");
                builder.AddAttribute(429, "type", "button");
                builder.AddAttribute(430, "class", "btn btn-secondary");
                builder.AddAttribute(431, "data-dismiss", "modal");
                builder.AddAttribute(432, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewClose));
                builder.AddMarkupContent(434, "\n                        Cancel\n                    ");
                builder.CloseElement();
                builder.OpenElement(436, "button");
                builder.AddAttribute(437, "type", "button");
                builder.AddAttribute(438, "class", "btn btn-primary");
                builder.AddAttribute(439, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewCreate));
                // The button reads "Create" and changes to "Create Anyway" after the
                // duplicate-name warning, so the second click skips the name check.
                builder.AddContent(441, createButtonTxt);
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Archive-or-delete dialog for list view, opened by OnTrashClick when viewTiles is
            // false. It works on deleteBoardId and shows deleteBoardName.
            if (showDeleteBoard)
            {
                builder.OpenElement(442, "div");
                builder.AddAttribute(443, "class", "modal fade show d-block");
                builder.AddAttribute(444, "tabindex", "-1");
                builder.AddAttribute(445, "role", "dialog");
                builder.OpenElement(447, "div");
                builder.AddAttribute(448, "class", "modal-dialog  modal-dialog-centered");
                builder.AddAttribute(449, "role", "document");
                builder.OpenElement(451, "div");
                builder.AddAttribute(452, "class", "modal-content");
                builder.OpenElement(454, "div");
                builder.AddAttribute(455, "class", "modal-header");
                builder.OpenElement(457, "div");
                builder.AddAttribute(458, "class", "col-6");
                builder.OpenElement(460, "h5");
                builder.AddAttribute(461, "class", "modal-title");
                builder.AddContent(463, deleteBoardName);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(465, "div");
                builder.AddAttribute(466, "class", "col-6");
                builder.OpenElement(468, "button");
                builder.AddAttribute(469, "type", "button");
                builder.AddAttribute(470, "class", "close float-end");
                builder.AddAttribute(471, "data-dismiss", "modal");
                builder.AddAttribute(472, "aria-label", "Close");
                builder.AddAttribute(473, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClose));
                builder.AddMarkupContent(475, "<span aria-hidden=\"true\">&times;</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(477, "div");
                builder.AddAttribute(478, "class", "modal-body");
                builder.OpenElement(480, "button");
                builder.AddAttribute(481, "type", "button");
                builder.AddAttribute(482, "class", "btn btn-secondary");
                builder.AddAttribute(483, "data-dismiss", "modal");
                // Archive uses the board id saved when the dialog opened, not a per-row id.
                builder.AddAttribute(484, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnArchiveClick(deleteBoardId)));
                builder.AddMarkupContent(486, "\n                        Archive\n                    ");
                builder.CloseElement();
                builder.AddMarkupContent(487, "\n                    Hide and retrieve at any time.\n                    ");
                builder.OpenElement(488, "button");
                builder.AddAttribute(489, "type", "button");
                builder.AddAttribute(490, "class", "btn btn-primary");
                // In list view, OnDeleteClick hides this dialog and opens the confirmation dialog
                // below for the same deleteBoardId.
                builder.AddAttribute(491, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteClick(deleteBoardId)));
                builder.AddMarkupContent(493, "\n                        Delete\n                    ");
                builder.CloseElement();
                builder.AddMarkupContent(494, "\n                    Deleting cannot be undone.\n                ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Final delete confirmation for list view. Cancel closes it through
            // OnDeleteCancelClick, and Delete sends the DELETE request through
            // OnDeleteConfirmClick.
            if (showDeleteBoardConfirm)
            {
                builder.OpenElement(495, "div");
                builder.AddAttribute(496, "class", "modal fade show d-block");
                builder.AddAttribute(497, "tabindex", "-1");
                builder.AddAttribute(498, "role", "dialog");
                builder.OpenElement(500, "div");
                builder.AddAttribute(501, "class", "modal-dialog  modal-dialog-centered");
                builder.AddAttribute(502, "role", "document");
                builder.OpenElement(504, "div");
                builder.AddAttribute(505, "class", "modal-content");
                builder.OpenElement(507, "div");
                builder.AddAttribute(508, "class", "modal-header");
                builder.OpenElement(510, "div");
                builder.AddAttribute(511, "class", "col-6");
                builder.OpenElement(513, "h5");
                builder.AddAttribute(514, "class", "modal-title");
                builder.AddContent(516, deleteBoardName);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(518, "div");
                builder.AddAttribute(519, "class", "col-6");
                builder.OpenElement(521, "button");
                builder.AddAttribute(522, "type", "button");
                builder.AddAttribute(523, "class", "close float-end");
                builder.AddAttribute(524, "data-dismiss", "modal");
                builder.AddAttribute(525, "aria-label", "Close");
                builder.AddAttribute(526, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteConfirmClose));
                builder.AddMarkupContent(528, "<span aria-hidden=\"true\">&times;</span>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(530, "div");
                builder.AddAttribute(531, "class", "modal-body");
                builder.AddMarkupContent(533, "<div class=\"col-xs-12\"><span class=\"delete-header\">This idea board will be permanently deleted.</span>\n                        <span class=\"delete-text\">Are you sure you want to delete this board? Any previously shared boards will also be deleted. This action cannot be undone.</span></div>");
                builder.OpenElement(534, "div");
                builder.AddAttribute(535, "class", "col-xs-12");
                builder.OpenElement(537, "button");
                builder.AddAttribute(538, "class", "btn btn-secondary btn-sm form-control");
                builder.AddAttribute(539, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteCancelClick(deleteBoardId)));
                builder.AddEventStopPropagationAttribute(540, "onclick", true);
                builder.AddContent(542, "Cancel");
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(544, "div");
                builder.AddAttribute(545, "class", "col-xs-12");
                builder.OpenElement(547, "button");
                builder.AddAttribute(548, "class", "btn btn-primary btn-sm form-control");
                builder.AddAttribute(549, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnDeleteConfirmClick(deleteBoardId)));
                builder.AddEventStopPropagationAttribute(550, "onclick", true);
                builder.AddContent(552, "Delete");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        private AuthenticationState? authStateInfo { get; set; }
        /// <summary>
        /// The first load is awaited before the handler is attached, so an account change during
        /// start-up does not start a second Load alongside the first.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await Load();
            // Adding the method group here and removing the same method group in DisposeAsync
            // works because delegates for the same method on the same instance compare equal.
            _appState.CustomerAccountState.OnCustomerAccountChangedAsync += Load;
        }
        async ValueTask IAsyncDisposable.DisposeAsync()
        {
            _appState.CustomerAccountState.OnCustomerAccountChangedAsync -= Load;
        }

        /// <summary>
        /// Boards load only when the user is authenticated and the current customer account has a
        /// non-empty SAPCustomerNumber. Otherwise AccountId, isIBAdmin and activeBoards keep their
        /// current values. This method fetches the own-boards list.
        /// </summary>
        private async Task Load()
        {
            var auth = await _authState.GetAuthenticationStateAsync();
            var user = auth.User;
            UserAccount = _appState.CustomerAccountState.GetCurrentCustomerAccount();
            if (user.Identity is not null && user.Identity.IsAuthenticated && !string.IsNullOrEmpty(UserAccount.SAPCustomerNumber))
            {
                // AccountId comes from AccountID() on the signed-in user. It is later formatted
                // into the boards URLs and used as CreatedBy for new boards and copies.
                AccountId = user.AccountID();
                // isIBAdmin is the result of the "AtLeastUserAdministrator" check. It chooses
                // which suggested-boards endpoint is called and whether the trash button shows on
                // the suggested tab.
                isIBAdmin = await authService.AuthorizedFor(user, "AtLeastUserAdministrator");
                activeBoards = await RefreshMyBoards();
                // Load also runs from the account-changed event, which is outside Blazor's own
                // event handling, so the page would not re-render on that path without this call.
                StateHasChanged();
            }
        }
        /// <summary>
        /// Null until Load finds an authenticated user with a customer number.
        /// </summary>
        int? AccountId = null;
        CustomerAccount UserAccount = new();
        /// <summary>
        /// The list shown for the current tab and page. The per-board UI state (showArchiveDelete,
        /// showDeleteConfirm, styles) is stored on these objects, so a refetch replaces it with
        /// fresh values.
        /// </summary>
        List<IdeaBoard> activeBoards = new();
        /// <summary>
        /// The source list for the Copy from picker. OnNewOpen points it at the same list object as
        /// activeBoards.
        /// </summary>
        List<IdeaBoard> copyBoards = new();
        string newBoardName = string.Empty;
        string newBoardError = string.Empty;
        string createButtonTxt = "Create";
        bool showNewBoard = false;
        /// <summary>
        /// 0 means a blank new board, and a positive value is the BoardId to copy from.
        /// </summary>
        int copyBoardId = 0;
        /// <summary>
        /// While true, OnNewCreate rejects a name that matches a board on the list. It is set to
        /// false after the warning, so the next click creates the board anyway, and OnNewOpen sets
        /// it back to true.
        /// </summary>
        bool nameCheck = true;
        string boardSearch = string.Empty;
        /// <summary>
        /// The Activate* methods keep exactly one of myBoardsActive, suggestedBoardsActive and
        /// archiveBoardsActive true, and RefreshBoards fetches for whichever one is set.
        /// </summary>
        bool myBoardsActive = true;
        /// <summary>
        /// Filled from the x-pagination response header, and replaced with a fresh instance at the
        /// start of every fetch.
        /// </summary>
        PaginationInfo pageInfo = new();
        /// <summary>
        /// The page-size choices in the pager. The markup adds an All option worth 1000.
        /// </summary>
        int[] pageOptions = new[] { 20, 40, 80, 100 };
        int pageSize = 20;
        /// <summary>
        /// 1-based page number, reset to 1 by every Activate* method and by FirstPage.
        /// </summary>
        int pageNum = 1;
        /// <summary>
        /// The sort key sent as the Sort query value. It must be one of the sortOptions keys, and
        /// "Custom" turns on drag reordering in ChangeSortBy.
        /// </summary>
        string sortBy = "LastAddedTo";
        Dictionary<string, string> sortOptions = new Dictionary<string, string>
        {
            { "LastAddedTo", "Last Added To" },
            { "DescAsc", "A to Z" },
            { "DateAsc", "Oldest (based on create date)" },
            { "DateDesc", "Newest (based on create date)" },
            { "Custom", "My Custom Sort" }
        };
        bool viewTiles = true;
        string deleteBoardName = string.Empty;
        bool showDeleteBoard = false;
        int deleteBoardId = 0;
        bool showDeleteBoardConfirm = false;
        /// <summary>
        /// These three strings are rendered directly as the draggable attribute, an extra CSS class
        /// and the inline ondragover handler. ChangeSortBy switches them together.
        /// </summary>
        string draggable = "false";
        string dragStyle = string.Empty;
        string dragOver = string.Empty;
        /// <summary>
        /// BoardId of the board being dragged, set by HandleDragStart, and 0 when no drag is in
        /// progress.
        /// </summary>
        int draggingBoard = 0;
        bool isIBAdmin = false;


        /// <summary>
        /// Fetches one page of the user's own non-archived boards, with false in the path. pageInfo
        /// is reset first, so a failed call leaves an empty pager. A status other than 200, or an
        /// exception, returns an empty list.
        /// </summary>
        private async Task<List<IdeaBoard>> RefreshMyBoards()
        {
            var boards = new List<IdeaBoard>();
            pageInfo = new PaginationInfo();
            try
            {
                // The path carries AccountId, and the query carries the page number, page size,
                // sort key, search text and sales org taken from the current fields.
                var response = await _httpClient.GetAsync($"/apis/ideaboard/boards/{AccountId}/false?api-version=2.0&PageNumber={pageNum}&PageSize={pageSize}&Sort={sortBy}&Search={boardSearch}&salesOrg={UserAccount.SalesOrg}");
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var jsonPayload = await response.Content.ReadAsStringAsync();
                    // The body is read case-insensitively into IdeaBoard objects, and a JSON null
                    // becomes an empty list.
                    boards = JsonSerializer.Deserialize<List<IdeaBoard>>(jsonPayload, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new();
                    // HttpHeaders.GetValues throws when the x-pagination header is missing. That
                    // exception is caught below after boards has already been filled, so the
                    // boards are returned with a default pageInfo. This parse uses default
                    // options, so the header's property names must match PaginationInfo's case
                    // exactly.
                    pageInfo = JsonSerializer.Deserialize<PaginationInfo>(response.Headers.GetValues("x-pagination").FirstOrDefault() ?? string.Empty) ?? new();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return boards;
        }

        /// <summary>
        /// Fetches one page of suggested boards. Admins use the suggested endpoint, and other users
        /// use userSuggested, filtered by their customer group, customer type, sales org and menu
        /// user type. Unlike RefreshMyBoards, the response status is not checked before the body is
        /// parsed.
        /// </summary>
        private async Task<List<IdeaBoard>> RefreshSuggestedBoards()
        {
            var boards = new List<IdeaBoard>();
            pageInfo = new PaginationInfo();
            try
            {
                var reqURL = string.Empty;
                if (isIBAdmin)
                {
                    reqURL = $"/apis/ideaboard/suggested?PageNumber={pageNum}&PageSize={pageSize}&Sort={sortBy}&Search={boardSearch}&SalesOrg={UserAccount.SalesOrg}";
                }
                else
                {
                    // GetFromJsonAsync throws on a non-success status, and the catch below then
                    // returns an empty list. If the result is unsuccessful or has no Result,
                    // reqURL stays empty and no boards request is sent.
                    var userTypeResult = await _httpClient.GetFromJsonAsync<ApiResponseResult<MenuUserType>>("/api/MenuUserType");
                    if (userTypeResult is not null && userTypeResult.Success && userTypeResult.Result is not null)
                    {
                        var menuUserType = userTypeResult.Result;
                        reqURL = $"/apis/ideaboard/userSuggested?PageNumber={pageNum}&PageSize={pageSize}&Sort={sortBy}&Search={boardSearch}&CustomerGroup={UserAccount.CustomerGroup}&CustomerType={UserAccount.CustomerType}&SalesOrg={UserAccount.SalesOrg}&MenuUserType={menuUserType.UserType}";
                    }
                }
                // reqURL is empty only when a non-admin's menu user type could not be read.
                if (!string.IsNullOrEmpty(reqURL))
                {
                    var response = await _httpClient.GetAsync(reqURL);
                    var jsonPayload = response.Content.ReadAsStringAsync().Result;
                    boards = JsonSerializer.Deserialize<List<IdeaBoard>>(jsonPayload, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new();
                    pageInfo = JsonSerializer.Deserialize<PaginationInfo>(response.Headers.GetValues("x-pagination").FirstOrDefault() ?? string.Empty) ?? new();
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return boards;
        }

        /// <summary>
        /// Same request as RefreshMyBoards but with true in the path, selecting archived boards.
        /// Any response body is parsed, whatever its status.
        /// </summary>
        private async Task<List<IdeaBoard>> RefreshArchiveBoards()
        {
            var boards = new List<IdeaBoard>();
            pageInfo = new PaginationInfo();
            try
            {
                var req = await _httpClient.GetAsync($"/apis/ideaboard/boards/{AccountId}/true?api-version=2.0&PageNumber={pageNum}&PageSize={pageSize}&Sort={sortBy}&Search={boardSearch}&salesOrg={UserAccount.SalesOrg}");
                var jsonPayload = req.Content.ReadAsStringAsync().Result;
                boards = JsonSerializer.Deserialize<List<IdeaBoard>>(jsonPayload, new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new();
                pageInfo = JsonSerializer.Deserialize<PaginationInfo>(req.Headers.GetValues("x-pagination").FirstOrDefault() ?? string.Empty) ?? new();
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return boards;
        }
        /// <summary>
        /// Checks the three tab flags in turn, and because the Activate* methods keep exactly one
        /// set, one fetch runs. The current pageNum, pageSize, sortBy and boardSearch are used as
        /// they stand. StateHasChanged lets callers that do not await this method, such as the
        /// pager buttons, still re-render once the data arrives.
        /// </summary>
        private async Task RefreshBoards()
        {
            if (myBoardsActive)
            {
                activeBoards = await RefreshMyBoards();
            }
            if (suggestedBoardsActive)
            {
                activeBoards = await RefreshSuggestedBoards();
            }
            if (archiveBoardsActive)
            {
                activeBoards = await RefreshArchiveBoards();
            }
            StateHasChanged();
        }
        /// <summary>
        /// Clears the search text and reloads the active tab at its current page.
        /// </summary>
        private async Task ResetBoardSearch()
        {
            boardSearch = string.Empty;
            await RefreshBoards();
        }
        private void GoToBoard(int boardId)
        {
            // The relative path resolves against the app's base URI. forceLoad false keeps
            // client-side routing, and replace false adds a history entry.
            navigationManager.NavigateTo($"IdeaBoard/{boardId}", false, false);
        }

        /// <summary>
        /// Resets the new-board dialog to a blank state: Create label, no error, name check on, no
        /// copy source and an empty name. copyBoards now refers to the same list object as
        /// activeBoards, not a copy of it.
        /// </summary>
        private void OnNewOpen()
        {
            createButtonTxt = "Create";
            newBoardError = string.Empty;
            copyBoards = activeBoards;
            showNewBoard = true;
            nameCheck = true;
            copyBoardId = 0;
            newBoardName = string.Empty;
        }
        /// <summary>
        /// The order matters: OnNewOpen sets copyBoardId to 0, so the id is assigned after it to
        /// preselect this board as the copy source.
        /// </summary>
        private void OnCopyClick(int id)
        {
            copyBoards = activeBoards;
            OnNewOpen();
            copyBoardId = id;
        }
        /// <summary>
        /// In tile view this toggles the board's inline archive/delete panel and closes any open
        /// confirmation. In list view it stores the board's id and title and opens the
        /// archive-or-delete dialog. An id that is not in the list does nothing.
        /// </summary>
        private void OnTrashClick(int id)
        {
            var board = activeBoards.Where(x => x.BoardId == id).FirstOrDefault();
            if (board is not null)
            {
                if (viewTiles)
                {
                    board.showArchiveDelete = !board.showArchiveDelete;
                    board.showDeleteConfirm = false;
                }
                else
                {
                    deleteBoardId = id;
                    deleteBoardName = board.BoardTitle;
                    showDeleteBoard = true;
                }
            }
        }
        /// <summary>
        /// Moves to the delete confirmation. In tile view it replaces the board's inline panel with
        /// the confirm panel. In list view it swaps the archive-or-delete dialog for the confirm
        /// dialog, which keeps using deleteBoardId.
        /// </summary>
        private void OnDeleteClick(int id)
        {
            if (viewTiles)
            {
                var board = activeBoards.Where(x => x.BoardId == id).FirstOrDefault();
                if (board is not null)
                {
                    board.showArchiveDelete = false;
                    board.showDeleteConfirm = true;
                }
            }
            else
            {
                showDeleteBoardConfirm = true;
                showDeleteBoard = false;
            }
        }

        /// <summary>
        /// In tile view this closes both inline panels on the board, returning it to its image
        /// strip. In list view it only closes the confirm dialog.
        /// </summary>
        private void OnDeleteCancelClick(int id)
        {
            if (viewTiles)
            {
                var board = activeBoards.Where(x => x.BoardId == id).FirstOrDefault();
                if (board is not null)
                {
                    board.showArchiveDelete = false;
                    board.showDeleteConfirm = false;
                }
            }
            else
            {
                showDeleteBoardConfirm = false;
            }
        }
        /// <summary>
        /// Sends DELETE for the board, closes the list-view confirm dialog and reloads the active
        /// tab. The list is reloaded whatever the response.
        /// </summary>
        private async Task OnDeleteConfirmClick(int id)
        {
            await _httpClient.DeleteAsync($"/apis/ideaboard/boards/{id}");
            showDeleteBoardConfirm = false;
            await RefreshBoards();
        }
        /// <summary>
        /// Flips the board's nullable Archive value and PUTs the whole board object. With lifted
        /// operators, true becomes false, false becomes true and null stays null. The list-view
        /// dialog is then closed and the tab is reloaded, showing whatever the server stored.
        /// </summary>
        private async Task OnArchiveClick(int id)
        {
            var board = activeBoards.Where(x => x.BoardId == id).FirstOrDefault() ?? new IdeaBoard();
            board.Archive = !board.Archive;
            await _httpClient.PutAsJsonAsync($"/apis/ideaboard/ideaboard", board);

            showDeleteBoard = false;
            await RefreshBoards();
        }
        private void OnNewClose()
        {
            showNewBoard = false;
        }
        /// <summary>
        /// An empty name only raises an error toast. Otherwise the name is checked against the list
        /// once: for example, with a board titled "Spring" already listed, the first click on
        /// "Spring" shows the warning and switches to Create Anyway, and the second click creates
        /// it. In every non-empty case the method finishes by switching to the own-boards tab.
        /// </summary>
        private async Task OnNewCreate()
        {
            if (string.IsNullOrEmpty(newBoardName))
            {
                toastService.ShowError("Please enter a board name.");
            }
            else
            {
                // Creation goes ahead when the check was already waived (nameCheck false) or
                // CheckBoardName finds no match.
                if (nameCheck == false || !CheckBoardName())
                {
                    showNewBoard = false;
                    var newBoardId = 0;
                    // A positive copyBoardId copies that board under the new title. Otherwise a
                    // blank board is posted.
                    if (copyBoardId > 0)
                    {
                        var copyBoard = new IdeaBoard()
                        {
                            CreatedBy = AccountId ?? 0,
                            BoardTitle = newBoardName
                        };
                        // The copy response is not read, so newBoardId stays 0 and no navigation
                        // happens. The user lands on the refreshed own-boards tab instead.
                        await _httpClient.PostAsJsonAsync($"/apis/ideaboard/copy/{copyBoardId}", copyBoard);
                    }
                    else
                    {
                        var board = new IdeaBoard()
                        {
                            BoardId = 0,
                            BoardTitle = newBoardName,
                            CreatedBy = AccountId ?? 0,
                            CreateDate = DateTime.Now,
                            UpdateDate = DateTime.Now
                        };
                        var result = await _httpClient.PostAsJsonAsync("/apis/ideaboard/board", board);
                        // The response body is expected to be the new board id as plain text. If
                        // it cannot be parsed, TryParse leaves newBoardId at 0 and the page stays
                        // put.
                        _ = int.TryParse(result.Content.ReadAsStringAsync().Result, out newBoardId);
                    }
                    // Recorded for both blank boards and copies, using the new board's name.
                    analytics.TrackIdeaBoardCreate(newBoardName);
                    if (newBoardId > 0)
                    {
                        // ActivateMyBoards below still runs after this navigation call, because
                        // the method continues past the if.
                        navigationManager.NavigateTo($"IdeaBoard/{newBoardId}", false, false);
                    }
                }
                else
                {
                    newBoardError = "You already have an Idea Board with this name. Are you sure?";
                    createButtonTxt = "Create Anyway";
                    nameCheck = false;
                }
                await ActivateMyBoards();
            }
        }
        /// <summary>
        /// The three per-tab loading flags are static, so each value is shared by all instances of
        /// IdeaBoards rather than held per page instance. anyBoardsLoading is an instance field.
        /// </summary>
        static bool myBoardsLoading = false;
        bool suggestedBoardsActive = false;
        static bool suggestedBoardsLoading = false;
        bool archiveBoardsActive = false;
        static bool archiveBoardsLoading = false;
        bool anyBoardsLoading = false;
        /// <summary>
        /// Switches to the own-boards tab: it empties the list and sets the tab flags. If a load
        /// for this tab is not already in progress, it goes back to page 1, marks loading, renders
        /// so the spinner and disabled tabs appear during the request, then fetches and clears the
        /// flags. A call made while a load is in progress only switches the flags and empties the
        /// list; the earlier call fills activeBoards when its request finishes.
        /// </summary>
        private async Task ActivateMyBoards()
        {
            activeBoards = new List<IdeaBoard>();
            myBoardsActive = true;
            suggestedBoardsActive = false;
            archiveBoardsActive = false;
            if (!myBoardsLoading)
            {
                try
                {
                    pageNum = 1;
                    anyBoardsLoading = true;
                    myBoardsLoading = true;
                    StateHasChanged();
                    activeBoards = await RefreshMyBoards();
                    myBoardsLoading = false;
                    anyBoardsLoading = false;
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }
        }
        /// <summary>
        /// Same sequence as ActivateMyBoards, but for the suggested tab and its own static loading
        /// flag.
        /// </summary>
        private async Task ActivateSuggestedBoards()
        {
            activeBoards = new List<IdeaBoard>();
            myBoardsActive = false;
            suggestedBoardsActive = true;
            archiveBoardsActive = false;
            if (!suggestedBoardsLoading)
            {
                try
                {
                    pageNum = 1;
                    anyBoardsLoading = true;
                    suggestedBoardsLoading = true;
                    StateHasChanged();
                    activeBoards = await RefreshSuggestedBoards();
                    suggestedBoardsLoading = false;
                    anyBoardsLoading = false;
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }
        }
        /// <summary>
        /// Same sequence as ActivateMyBoards, but for the archived tab and its own static loading
        /// flag.
        /// </summary>
        private async Task ActivateArchiveBoards()
        {
            activeBoards = new List<IdeaBoard>();
            myBoardsActive = false;
            suggestedBoardsActive = false;
            archiveBoardsActive = true;
            if (!archiveBoardsLoading)
            {
                try
                {
                    pageNum = 1;
                    anyBoardsLoading = true;
                    archiveBoardsLoading = true;
                    StateHasChanged();
                    activeBoards = await RefreshArchiveBoards();
                    archiveBoardsLoading = false;
                    anyBoardsLoading = false;
                }
                catch (Exception ex)
                {
                    Console.Write(ex.Message);
                }
            }
        }
        /// <summary>
        /// True when a board on the current tab and page has exactly the same title, compared
        /// case-sensitively. For example, "spring" does not match "Spring", and boards on other
        /// pages are not checked.
        /// </summary>
        private bool CheckBoardName()
        {
            return activeBoards.Where(x => x.BoardTitle == newBoardName).Any();
        }

        /// <summary>
        /// The task from RefreshBoards is not awaited, so this handler returns at once, and
        /// RefreshBoards calls StateHasChanged itself when the data arrives. The other pager
        /// methods behave the same way.
        /// </summary>
        private void FirstPage()
        {
            pageNum = 1;
            RefreshBoards();
        }
        /// <summary>
        /// Moves back one page, for example from 3 to 2, and reloads the active tab.
        /// </summary>
        private void PrevPage()
        {
            pageNum--;
            RefreshBoards();
        }
        /// <summary>
        /// Moves forward one page, for example from 2 to 3, and reloads the active tab.
        /// </summary>
        private void NextPage()
        {
            pageNum++;
            RefreshBoards();
        }
        /// <summary>
        /// Jumps to the page count from the last pagination header. For example, TotalPages 7 loads
        /// page 7.
        /// </summary>
        private void LastPage()
        {
            pageNum = pageInfo.TotalPages;
            RefreshBoards();
        }
        /// <summary>
        /// Runs after the oninput binder has stored the new key. Choosing Custom turns on dragging,
        /// the draggable style and the drop-accepting dragover handler, and any other key turns all
        /// three off. The active tab is then reloaded in the new order.
        /// </summary>
        private void ChangeSortBy()
        {
            if (sortBy == "Custom")
            {
                draggable = "true";
                dragStyle = "draggable";
                dragOver = "event.preventDefault();";
            }
            else
            {
                draggable = "false";
                dragStyle = string.Empty;
                dragOver = string.Empty;
            }
            RefreshBoards();
        }
        /// <summary>
        /// Only flips the view. The next render picks tiles or table, and the per-board inline
        /// panel flags are used only by the tile view.
        /// </summary>
        private void ChangeView()
        {
            viewTiles = !viewTiles;
        }
        private void OnDeleteClose()
        {
            showDeleteBoard = false;
        }
        private void OnDeleteConfirmClose()
        {
            showDeleteBoardConfirm = false;
        }

        /// <summary>
        /// Records the dragged board only under the Custom sort. In other sorts the elements are
        /// not draggable anyway, because draggable is "false".
        /// </summary>
        private void HandleDragStart(int id)
        {
            if (sortBy == "Custom")
            {
                draggingBoard = id;
            }
        }

        /// <summary>
        /// Marks the entered board with the can-drop style, unless it is the board being dragged.
        /// Boards passed over keep the style until the list is refetched after a drop, because only
        /// the drop target's style is cleared directly.
        /// </summary>
        private void HandleDragEnter(int id)
        {
            if (sortBy == "Custom" && id != draggingBoard)
            {
                var unreorderedBoard = activeBoards.Where(x => x.BoardId == id).FirstOrDefault() ?? new IdeaBoard();
                unreorderedBoard.styles = "can-drop";
            }
        }
        /// <summary>
        /// Sends the reorder to the API and reloads. For example, dragging board 12 onto a board
        /// whose SortOrder is 4 sends itemId 12 with place 4, along with board 12's UpdateDate and
        /// Archive value, the account, the sales org, whether the country is "CA" and whether the
        /// suggested tab is active. The drag state is then cleared and RefreshBoards refetches the
        /// list, which also resets any leftover can-drop styles.
        /// </summary>
        private async Task HandleDrop(int id)
        {
            if (sortBy == "Custom")
            {
                var reorderedBoard = activeBoards.Where(x => x.BoardId == draggingBoard).FirstOrDefault() ?? new IdeaBoard();
                var unreorderedBoard = activeBoards.Where(x => x.BoardId == id).FirstOrDefault() ?? new IdeaBoard();
                unreorderedBoard.styles = string.Empty;
                var reorder = new ReorderParameters
                    {
                        boardId = 0,
                        place = unreorderedBoard.SortOrder ?? 0,
                        datePlace = reorderedBoard.UpdateDate,
                        itemId = reorderedBoard.BoardId,
                        account = AccountId ?? 0,
                        archive = reorderedBoard.Archive ?? false,
                        isCA = UserAccount.Country == "CA",
                        salesOrg = UserAccount.SalesOrg,
                        suggested = suggestedBoardsActive
                    };
                await _httpClient.PutAsJsonAsync("/apis/ideaboard/reorderBoards", reorder);
                draggingBoard = 0;
                await RefreshBoards();
            }
        }
        /// <summary>
        /// An empty or null name gives the local coming-soon image. Any other name is placed into a
        /// fixed remote image path with fixed query options, and the leading // makes the browser
        /// use the page's own scheme.
        /// </summary>
        string GetImageUrl(string image)
        {
            if (string.IsNullOrEmpty(image))
            {
                return "/images/coming_soon.png";
            }
            return $"//s7d4.scene7.com/is/image/TorteNia/{image}?layer=comp&wid=250&hei=250&fmt=jpeg&qlt=100,0&op_sharpen=1&resMode=norm&op_usm=0.5,1.0,0.0,0";
        }
    }
}
