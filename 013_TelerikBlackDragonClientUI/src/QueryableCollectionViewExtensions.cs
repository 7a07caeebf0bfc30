/*
 * Exposes the non-public SelectDescriptors property of QueryableCollectionView through a delegate
 * compiled once from an expression tree, so each call is a plain property read with no reflection.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.Windows.Data;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class QueryableCollectionViewExtensions
{
    private static readonly Func<QueryableCollectionView, SelectDescriptorCollection> getSelectDescriptors;

    static QueryableCollectionViewExtensions()
    {
        var argument = Expression.Parameter(typeof(QueryableCollectionView));
        // If the property is not found, MakeMemberAccess throws here and the type fails to
        // initialize, so every later call to GetSelectDescriptors throws.
        var property = typeof(QueryableCollectionView).GetProperty(
            "SelectDescriptors",
            BindingFlags.Instance | BindingFlags.NonPublic);
        var propertyAccess = Expression.MakeMemberAccess(argument, property);
        var lambda = Expression.Lambda<Func<QueryableCollectionView, SelectDescriptorCollection>>(propertyAccess, argument);
        getSelectDescriptors = lambda.Compile();
    }

    public static SelectDescriptorCollection GetSelectDescriptors(this QueryableCollectionView queryableCollectionView)
    {
        return getSelectDescriptors(queryableCollectionView);
    }
}
