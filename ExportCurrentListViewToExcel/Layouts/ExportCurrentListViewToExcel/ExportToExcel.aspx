<%@ Page Language="C#" AutoEventWireup="true" Inherits="ExportCurrentListViewToExcel.Layouts.ExportCurrentListViewToExcel.ExportToExcel" %>
