using TeltaZa.Shared.Models.DynamicPage;
using TeltaZa.Shared.Models.Filter;
using TeltaZa.Shared.Models.General;
using TeltaZa.Shared.Models.Menus;
using TeltaZa.Shared.Models.Orders;

namespace TeltaZa.Shared.Interfaces
{
    public interface ICBAppRepository
    {
        /// <summary>
        /// Gets the menu list based on the sales org and customer info given
        /// </summary>
        List<MenuNode> GetMenues(string SalesOrg, int CustomerGroup, int CustomerType, string UserType, bool isSignedIn);
        /// <summary>
        /// Gets members of menu with specified parent Id.
        /// </summary>
        /// <param name="Id">Parent Id</param>
        /// <returns>MenuNode List</returns>
        List<MenuNode> GetMenuById(int Id, string SalesOrg, int CustomerGroup, int CustomerType, string UserType, bool isSignedIn);
        /// <summary>
        /// Gets ALL menu nodes in a flat list.
        /// </summary>
        /// <returns>MenuNode List</returns>
        List<MenuNode> GetAllMenus();
        /// <summary>
        /// Updates a menu node with all components enabled.
        /// </summary>
        MenuNode SaveMenuNode(MenuNode menuNode);
        MenuNode AddMenuNode(MenuNode menuNode);
        /// <summary>
        /// Deletes menu if it has no customers
        /// </summary>
        bool DeleteMenuNode(int id);
        /// <summary>
        /// Passes the permissions of a node down to its children.
        /// </summary>
        Task CascadePerms(int nodeId);
        /// <summary>
        /// Gets the list of filters from the given menu node
        /// </summary>
        Task<List<FilterOption>> GetFilterFromMenu(MenuNode Menu);
        /// <summary>
        /// Gets all of the sales organizations
        /// </summary>
        List<SalesOrganization> GetSalesOrgs();
        Task<int> SaveSalesOrg(SalesOrganization salesOrganization);
        Task<int> AddSalesOrg(SalesOrganization salesOrganization);
        /// <summary>
        /// Gets all of the customer types
        /// </summary>
        List<CustomerType> GetCustomerTypes();
        Task<int> SaveCustomerType(CustomerType customerType);
        Task<int> AddCustomerType(CustomerType customerType);
        /// <summary>
        /// Gets all of the customer groups
        /// </summary>
        List<CustomerGroup> GetCustomerGroups();
        Task<int> SaveCustomerGroup(CustomerGroup customerGroup);
        Task<int> AddCustomerGroup(CustomerGroup customerGroup);
        Task<int> DeleteCustomerGroup(int ID);
        /// <summary>
        /// Returns a list of all user types that were set up in the database
        /// </summary>
        List<MenuUserType> GetMenuUserTypes();
        Task<int> SaveMenuUserType(MenuUserType menuUserType);
        Task<int> AddMenuUserType(MenuUserType menuUserType);
        Task<MenuUserType> GetMenuUserTypeByName(string name);
        // Page item methods
        /// <summary>
        /// Gets inline html items for a page
        /// </summary>
        List<PageItemContainer> GetPageItemContainers(int CustomerGroup, int CustomerType, string SalesOrg, bool isSignedIn, string pagePath);
        /// <summary>
        /// returns a list of all page item containers for the admins without any permission filters.
        /// </summary>
        List<PageItemContainer> GetPageItemContainers(int pageId);
        PageItemContainer GetPageItemContainerById(int id);
        void SavePageitemContainer(PageItemContainer itemContainer, int pageId);
        void DeletePageItemContainer(int id, int pageId);
        List<PermissionPreset> GetPermissionPresets();
        PermissionPreset GetPermissionPresetById(int id);
        void DeletePermissionPreset(int id);
        void SavePermissionPreset(PermissionPreset preset);
        Task<List<OrderReason>> GetAllOrderReasons();
        Task<OrderReason> GetOrderReasonById(int id);
        void SaveOrderReason(OrderReason orderReason);
        void DeleteOrderReason(int id);
        Task<List<OrderReason>> GetOrderReasonsForSoldTo(string SoldTo);
        /// <summary>
        /// Gets a list of all node list items that match the given page
        /// </summary>
        Task<List<NodeList>> GetPageNodes(string PageId, string SalesOrg, int CustomerGroup, int CustomerType, string UserType, bool isSignedIn);
        /// <summary>
        /// Gets a list of all nodelists that are not sub menus
        /// </summary>
        Task<List<NodeList>> GetAllTopNodes();
        Task<List<NodeList>> GetAllChildNodes(int Id);
        /// <summary>
        /// Returns null when no node list has the given id.
        /// </summary>
        Task<NodeList?> GetNodeListById(int Id);
        Task<NodeList> SavePageNode(NodeList pageNode);
        Task<NodeList> AddPageNode(NodeList pageNode);
        Task<bool> DeletePageNode(int id);
        Task CascadePagePerms(int nodeId);
        Task<List<Page>> GetPages();
        /// <summary>
        /// Returns null when no page has the given id.
        /// </summary>
        Task<Page?> GetPageById(int id);
        Task SavePage(Page page);
        void DeletePage(int id);
    }
}
