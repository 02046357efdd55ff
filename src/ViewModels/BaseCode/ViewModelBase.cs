/*
 * Base view models that add property-change helpers over the toolkit's ObservableRecipient and
 * ObservableObject. They let a caller name the changed property with a lambda such as () =>
 * SelectedItem instead of a string, and both classes share one static name extractor.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Linq.Expressions;

namespace DeviceCatalogDesigner.ViewModels.BaseCode;

public class ViewModelBase : ObservableRecipient {
  public static string GetPropertyName<T>(Expression<Func<T>> propertyLambda) {
    // Only a member-access body is accepted; for () => a.B the name returned is B.
    if (propertyLambda.Body is not MemberExpression propertyExpression) {
      throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'");
    }
    return propertyExpression.Member.Name;
  }

  public void RaisePropertyChanged<T>(Expression<Func<T>> propertyLambda) {
    OnPropertyChanged(GetPropertyName(propertyLambda));
  }
  public void RaisePropertyChanged(string propertyName) {
    OnPropertyChanged(propertyName);
  }
}

public class ObservableObjectBase : ObservableObject {
  public void RaisePropertyChanged<T>(Expression<Func<T>> propertyLambda) {
    OnPropertyChanged(ViewModelBase.GetPropertyName(propertyLambda));
  }
  public void RaisePropertyChanged(string propertyName) {
    OnPropertyChanged(propertyName);
  }
}
