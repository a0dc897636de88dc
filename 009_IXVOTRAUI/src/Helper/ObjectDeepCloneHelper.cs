/*
 * Copies an object graph recursively with reflection. Strings and value types are returned as they
 * are. Arrays are rebuilt element by element. Any other object is created through its
 * parameterless constructor, and each non-indexed property is copied recursively. Only state
 * reachable through properties is copied.
 */
using System;

namespace IXVOTRA.UI.Helper
{
    public static class ObjectDeepCloneHelper
    {
        /// <summary>
        /// 深度复制对于每一种类型 要判定
        /// 基类也要判断
        /// DataRow中 retrunDataRow.ItemArray=originalDataRow.ItemArray 也是浅拷贝 也有问题
        ///                 按照类型一个一个的写  是最好的处理办法
        /// 但我们的对象属性中如果是 对象的引用的话，虽然有规定是本对象  也自己初始化的 但也有在其他地方创建地情况
        /// 比如按钮，命令  他们的创建地在view层  不是在对象本身
        /// </summary>
        public static T DeepCopyWithReflection<T>(T obj)
        {
            System.Type objType = obj.GetType();
            //模拟类型  
            if ((obj is string ) || (objType.IsValueType == true)) return obj;

            //模拟类型 并且是数组
            if (objType.IsArray == true)
            {
                // The element type is found by stripping "[]" from the array type's full name and
                // looking that name up with Type.GetType.
                Type elementType = System.Type.GetType(objType.FullName.Replace("[]", string.Empty));
                //创建一个副本对象  
                System.Array sampleArray = obj as System.Array;
                System.Array retArray = System.Array.CreateInstance(elementType, sampleArray.Length);
                for (int i = 0; i < sampleArray.Length; i++)
                {
                    object element = sampleArray.GetValue(i);
                    // Null elements keep the new array's default value; every other element is
                    // copied recursively.
                    if (element != null) retArray.SetValue(DeepCopyWithReflection(element), i);
                }
                return (T)Convert.ChangeType(retArray, obj.GetType());
            }

            // Needs a public parameterless constructor. Properties of every visibility, static
            // ones included, are read and written back.
            object retObject = System.Activator.CreateInstance(obj.GetType());
            System.Reflection.PropertyInfo[] pro = obj.GetType().GetProperties(System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);//获取所有属性范围
            foreach (System.Reflection.PropertyInfo p in pro)
            {
                // Indexers are skipped because they need arguments to be read.
                if (p.GetIndexParameters().Length > 0) continue;
                object propertyValue = p.GetValue(obj, null);
                // Null values are not written, so the new instance keeps whatever its constructor
                // set.
                if (propertyValue == null)
                {
                    continue;
                }
                p.SetValue(retObject, DeepCopyWithReflection(propertyValue), null);
            }
            return (T)retObject;
        }
    }
}
