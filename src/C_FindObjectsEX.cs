/*
 * Reflection helpers for finding types, and live scene objects, by interface or base class. The
 * Find methods first collect every loaded class that implements T. They then ask Unity for the
 * active instances of each class and merge the results without repeats.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

public class C_FindObjectsEX : SingleFramework<C_FindObjectsEX>
{
    /// <summary>
    /// 查找所有实现了接口T的MonoBehaviour对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<MonoBehaviour> FindMonoBehavioursInterfaceOfT<T>()
    {
        // The class list may contain both a base class and its subclass, and FindObjectsOfType on
        // the base also returns subclass instances; each object is therefore checked with Contains
        // before it is added.
        List<Type> types = GetAllClassInterfaceOfT<T>();
        List<MonoBehaviour> lst = new List<MonoBehaviour>();
        for (int i = 0; i < types.Count; i++)
        {
            UnityEngine.Object[] targetTs = UnityEngine.Object.FindObjectsOfType(types[i]);
            for (int j = 0; j < targetTs.Length; j++)
            {
                // The cast expects every found object to be a MonoBehaviour; any other
                // UnityEngine.Object type throws InvalidCastException here.
                if (!lst.Contains((MonoBehaviour)targetTs[j]))
                    lst.Add((MonoBehaviour)targetTs[j]);
            }
        }
        return lst;
    }

    /// <summary>
    /// 查找所有实现了接口T的UnityEngine.Object对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<UnityEngine.Object> FindObjectsInterfaceOfT<T>()
    {
        List<Type> types = GetAllClassInterfaceOfT<T>();
        List<UnityEngine.Object> lst = new List<UnityEngine.Object>();
        for (int i = 0; i < types.Count; i++)
        {
            UnityEngine.Object[] targetTs = UnityEngine.Object.FindObjectsOfType(types[i]);
            lst.AddRange(targetTs.Where(t => !lst.Contains(t)));
        }
        return lst;
    }


    /// <summary>
    /// 所有已加载程序集中获取继承接口T的所有子类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<Type> GetAllClassInterfaceOfT<T>()
    {
        //所有已加载程序集中获取继承接口T的所有类
        var types = AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(a => a.GetTypes().Where(t => t.GetInterfaces().Contains(typeof(T)))).ToArray();
        List<Type> newTs = new List<Type>();
        for (int i = 0; i < types.Length; i++)
        {
            // GetInterfaces includes interfaces inherited from base classes, so derived classes
            // match too. IsClass drops interfaces and structs, while abstract classes stay in the
            // list.
            if (types[i].IsClass)
            {
                newTs.Add(types[i]);
            }
        }
        return newTs;
    }
    /// <summary>
    /// 当前程序集中获取继承类T的所有子类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public List<Type> GetAllSubclassOfT<T>()
    {
        // Only the assembly of the method that calls this one is searched. IsSubclassOf excludes T
        // itself but matches indirect subclasses.
        Type[] types = Assembly.GetCallingAssembly().GetTypes();
        List<Type> newTs = new List<Type>();
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i].IsSubclassOf(typeof(T)))
            {
                newTs.Add(types[i]);
            }
        }
        return newTs;
    }
}
