/*
 * Registers the permission filter and then the action-log filter on an MVC filter collection,
 * returning the collection for chaining.
 */
using Microsoft.AspNetCore.Mvc.Filters;
using ElreRa.Employee.GrpcClient.Filters;

namespace ElreRa.Employee.GrpcClient;

public static class FilterCollectionExtensions
{
    public static FilterCollection AddEmployeeFilter(this FilterCollection filters)
    {
        filters.Add<PermissionFilter>();
        filters.Add<ActionLogFilter>();
        return filters;
    }
}
