/*
 * Names the authorization policies and the role strings they check, and registers each policy on
 * AuthorizationOptions. The At-Least policies form a ladder: each accepts its own role plus every
 * role above it, so a role added in the middle has to be added to every lower policy's list as
 * well. UserOnly breaks the ladder by accepting only Customer. AddPolicies returns the options so
 * it can be chained during service setup, and policies are then looked up by these constant
 * strings, for example through AuthorizedFor.
 */
using Microsoft.AspNetCore.Authorization;

namespace TeltaZa.Shared.Authorization
{
    public static class PolicyType
    {
        public const string IsAdmin = "IsAdministrator";
        public const string AtLeastUserAdmin = "AtLeastUserAdministrator";
        public const string AtLeastCustomerService = "AtLeastCustomerService";
        public const string AtLeastEmployee = "AtLeastEmployee";
        public const string AtLeastSalesRep = "AtLeastSalesRepresentative";
        /// <summary>
        /// The member name User differs from its value; the policy admits all six roles, Customer
        /// included.
        /// </summary>
        public const string User = "AtLeastCustomer";
        public const string UserOnly = "UserOnly";

        public static AuthorizationOptions AddPolicies(this AuthorizationOptions options)
        {
            options.AddPolicy(
                IsAdmin,
                policy => {
                    policy.RequireRole(RoleType.Admin);
                });
            options.AddPolicy(
                AtLeastUserAdmin,
                policy => {
                    // RequireRole with several roles passes when the principal has any one of
                    // them.
                    policy.RequireRole(RoleType.Admin, RoleType.UserAdmin);
                });
            options.AddPolicy(
                AtLeastCustomerService,
                policy => {
                    policy.RequireRole(RoleType.Admin, RoleType.UserAdmin, RoleType.CustomerService);
                });
            options.AddPolicy(
                AtLeastEmployee,
                policy => {
                    policy.RequireRole(RoleType.Admin, RoleType.UserAdmin, RoleType.CustomerService, RoleType.Employee);
                });
            options.AddPolicy(
                AtLeastSalesRep,
                policy => {
                    policy.RequireRole(RoleType.Admin, RoleType.UserAdmin, RoleType.CustomerService, RoleType.Employee, RoleType.SalesRep);
                });
            options.AddPolicy(
                User,
                policy => {
                    policy.RequireRole(RoleType.Admin, RoleType.UserAdmin, RoleType.CustomerService, RoleType.Employee, RoleType.SalesRep, RoleType.Customer);
                });
            options.AddPolicy(
                UserOnly,
                policy => {
                    // Customer alone, so staff roles that pass the User policy fail this one.
                    policy.RequireRole(RoleType.Customer);
                }
            );
            return options;
        }
    }

    public static class RoleType
    {
        public const string Admin = "Administrator";
        public const string UserAdmin = "User Administrator";
        public const string CustomerService = "Customer Service";
        public const string Employee = "Employee";
        public const string SalesRep = "Sales Representative";
        public const string Customer = "Customer";
    }
}
