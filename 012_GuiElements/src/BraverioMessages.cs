using System;

/// <summary>
/// Implementation of messages from Catalogs to K3
/// </summary>
public static class BraverioMessages
{
    /// <summary>
    /// User messages base
    /// </summary>
    public static readonly uint WM_USER = 0x400; // WM_USER = 0x0400
    /// <summary>
    /// Property control mouse enter
    /// </summary>
    public static readonly uint WM_PROPERTY_MOUSEENTER = WM_USER + 0x19;
    /// <summary>
    /// Property control mouse leave
    /// </summary>
    public static readonly uint WM_PROPERTY_MOUSELEAVE = WM_USER + 0x1a;

    //
    //   WM_APPCOMMAND представляет собой расширение стандарта Microsoft для поддержки 
    //     нестандартных устройств и клавиатур, используемых совместно с операционной системой 
    //     Windows.
    //
    //     wParam = Window handle to the top-level window (application).
    //     lParam = GET_APPCOMMAND_LPARAM(lParam) Get the command owner 
    //                      (the specific device that caused the command).
    //            = GET_DEVICE_LPARAM(lParam) Get the input device type
    //            = GET_KEYSTATE_LPARAM(lParam) Get the state of virtual keys.
    public static readonly uint APP_COMMAND = 0x6B4;

    /// <summary>
    /// Processing help command.
    /// </summary>
    public static readonly uint WM_COMMANDHELP = 0x365;

    /// <summary>
    /// This is the only int field in the class; the others are uint. Comparing it with a uint
    /// message value needs an explicit cast. It is written in decimal, 5599, which is 0x15DF.
    /// </summary>
    public static readonly int DD_TOLERANCECLASS_DIALOG = 5599;
}


/// <summary> Process messages catalogs </summary>
public static class ProcessMessages
{
    /// <summary>
    /// Every other field here is an offset from this base, so changing it moves every message in
    /// the class at once. It must stay declared above them. Static field initializers run in
    /// textual order, and a field placed above it would read 0 instead of 0x675. With base 0x675,
    /// offset 9 gives 0x67E and offset 62 gives 0x6B3. That top value sits directly below
    /// BraverioMessages.APP_COMMAND (0x6B4), so an offset past 62 would reuse that number.
    /// </summary>
    static readonly uint startMessage = 0x675;
    /// <summary>
    /// Окно зафиксировали и оно перемещается вместе с главным
    /// Parameters:
    /// wPar = Process identifier
    /// lPar = true - окно зафиксировано или false - окно отцеплено
    /// </summary>
    public static readonly uint FIXED = startMessage + 9;

    /// <summary>
    /// Случилось событие. Например: Нажата кнопка Закрыть.
    /// Хранилось в константе PRM_EV_CURRENT_PROCESS
    /// Parameters:
    /// wPar = Idn процесса выполнения команда
    /// lPar = Код необходимой для выполнения команды
    /// </summary>
    public static readonly uint CURRENT_CHANGE = startMessage + 10;

    /// <summary>
    /// Передача нового текущего значения в Процесс с изменением в БД
    /// Parameters:
    /// wPar = Idn процесса заказавшего новое значение.
    /// lPar = true - чистое значение или false - массив с указателем на Calculate
    /// </summary>
    public static readonly uint NEW_VALUE = startMessage + 11;

    /// <summary>
    /// Передача нового текущего значения в Процесс без изменения в БД.
    /// Именно сообщения этого типа используются при обработке своего
    /// собственного события.
    /// 
    /// Parameters:
    /// wPar = Idn процесса заказавшего новое значение.
    /// lPar = true - чистое значение или false - массив с указателем на Calculate
    /// </summary>
    public static readonly uint PROCESS_SELF_EVENT = startMessage + 12;

    /// <summary>
    /// Сообщение от вебтулбар компонента о новом значении
    /// Parameters:
    /// wPar = код кнопки
    /// lPar =0 - удалить данные соответствующие кнопке, 1 - добавить
    /// </summary>
    public static readonly uint TOOLBAR_CONTROL_NEW_VALUE = startMessage + 13;

    /// <summary>
    /// Notification that an additional button on the edit control is pressed.
    /// Parameters:
    /// wPar = Process identifier.
    /// lPar = IntPtr to additional button info.
    /// </summary>
    public static readonly uint EXTRA_BUTTON_CLICK = startMessage + 18;

    /// <summary>
    /// Remove the row (or other data fragment) corresponding to the parameter value.
    /// </summary>
    public static readonly uint REMOVE_VALUE = startMessage + 19;

    /// <summary>
    /// Сообщение элемента управления типа выпадающий список,  что выбор сменен (delegate в окне диалога, используется в DlgProc)
    /// Parameters:
    /// wPar = индекс выбранного элемента. Value of this parameter = -1 - индекс не определен
    /// </summary>
    public static readonly uint SELECTED_INDEX_CHANGED = startMessage + 20;

    /// <summary>
    /// The offset is written in hex. 0x16 is 22, so this value is 0x68B and falls between
    /// SELECTED_INDEX_CHANGED (20) and CHECKED_CHANGED (23), like its decimal neighbours.
    /// </summary>
    public static readonly uint REMOVE_ALL = startMessage + 0x0016;

    /// <summary>
    /// Offset 23 gives 0x68C. Offsets must stay unique within this class, because the receiver
    /// tells messages apart only by number.
    /// </summary>
    public static readonly uint CHECKED_CHANGED = startMessage + 23;

    /// <summary>
    /// Offset 24 gives 0x68D.
    /// </summary>
    public static readonly uint GROUP_EXPANDED = startMessage + 24;

    /// <summary> Активация определенного раздела, при нажатии на ссылку кол-ва объектов </summary>
    public static readonly uint REG_ACTIVATE = startMessage + 25;
    /// <summary>
    /// Offset 26 gives 0x68F and follows REG_ACTIVATE (25).
    /// </summary>
    public static readonly uint REG_LINK_CONTENT_CLICKED = startMessage + 26;

    /// <summary>
    /// Offset 27 gives 0x690. It is paired with OCX_DESTROY at the next offset.
    /// </summary>
    public static readonly uint OCX_CREATED = startMessage + 27;
    /// <summary>
    /// Offset 28 gives 0x691.
    /// </summary>
    public static readonly uint OCX_DESTROY = startMessage + 28;

    /// <summary> Когда в дереве объект переименовывается </summary>
    public static readonly uint ITEM_RENAMED = startMessage + 29;

    /// <summary> Сообщение заказывающее предопределенный диалог ввода значения (Angle, Float, Integer, Point) </summary>
    public static readonly uint START_PREDEFINED_INPUT =
       startMessage + 30;

    /// <summary> Сообщение, которое передается от списка на родителя при наведении курсора мыши на элемент списка </summary>
    public static readonly uint LIST_ITEM_HOVER = startMessage + 31;

    /// <summary> Сообщение, которое передается от комбобокса при изменении единиц измерения угла </summary>
    public static readonly uint ANGLE_UNITS_CHANGED = startMessage + 32;

    /// <summary> To add a value to the composite value </summary>
    public static readonly uint ADD_VALUE = startMessage + 34;

    /// <summary> Запрос на раскрытие контекстного меню (в массиве передается id в GUI и набор целевых идентификаторов) </summary>
    public static readonly uint CONTEXT_MENU_REQUEST = startMessage + 37;

    /// <summary> Выбрана команда в контекстном меню </summary>
    public static readonly uint CONTEXT_MENU_COMMAND = startMessage + 38;

    /// <summary>
    /// Offset 39 gives 0x69C. Offsets 33, 35, 36 and 41 are not taken by any field in this class,
    /// so check them here before reusing one for a new message.
    /// </summary>
    public static readonly uint SPIN_NEW_VALUE = startMessage + 39;

    /// <summary> When renaming an item has been cancelled. </summary>
    public static readonly uint ITEM_RENAME_CANCELLED = startMessage + 40;

    /// <summary>
    /// Offset 42 gives 0x69F. The four mouse enter and leave messages take consecutive offsets 42
    /// to 45, control first and then its additional button.
    /// </summary>
    public static readonly uint PRM_WPAR_CONTROL_MOUSEENTER = startMessage + 42;

    /// <summary>
    /// Offset 43 gives 0x6A0.
    /// </summary>
    public static readonly uint PRM_WPAR_CONTROL_MOUSELEAVE = startMessage + 43;

    /// <summary>
    /// Offset 44 gives 0x6A1.
    /// </summary>
    public static readonly uint PRM_WPAR_ADDITIONALBTN_MOUSEENTER = startMessage + 44;

    /// <summary>
    /// Offset 45 gives 0x6A2.
    /// </summary>
    public static readonly uint PRM_WPAR_ADDITIONALBTN_MOUSELEAVE = startMessage + 45;

    /// <summary>
    /// Offset 46 gives 0x6A3.
    /// </summary>
    public static readonly uint DATAGRID_COLHEADER_CLICK = startMessage + 46;

    /// <summary>
    /// Offset 47 gives 0x6A4.
    /// </summary>
    public static readonly uint REFRESH_ITEMS = startMessage + 47;

    /// <summary>
    /// Offset 48 gives 0x6A5.
    /// </summary>
    public static readonly uint PRM_WPAR_ACTIVATE_ITEM = startMessage + 48;

    /// <summary>
    /// Offset 49 gives 0x6A6.
    /// </summary>
    public static readonly uint PRM_WPAR_ITEM_DOUBLE_CLICK = startMessage + 49;

    /// <summary>
    /// Offset 50 gives 0x6A7.
    /// </summary>
    public static readonly uint PRM_WPAR_CONSTRAINTS_PANEL_DROP = startMessage + 50;

    /// <summary>
    /// Offset 51 gives 0x6A8. The tree node messages that follow take offsets 52 to 62 in a
    /// continuous run.
    /// </summary>
    public static readonly uint TREE_COMMAND_EXECUTED = startMessage + 51;

    /// <summary>
    /// Запрос на установку на месте на редактирование заголовка ноды. (Иницируется клиентом)
    /// Parameters:
    ///   wPar – идентификатор дерева
    ///   lPar – идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_HEADER_EDIT_REQUEST = startMessage + 52;

    /// <summary>
    /// Выбрана нода (сообщение инициируется дирижером)
    /// Parameters:
    ///	 wPar – идентификатор дерева
    ///         lPar – идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_SELECTED = startMessage + 53;

    /// <summary>
    /// Запрос на предварительный выбор ноды (иницируется клиентом)
    /// Parameters:
    /// wPar – идентификатор дерева
    /// lPar – идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_PRESELECTED = startMessage + 54;

    /// <summary>
    /// Сообщение инициируется классом-«пустышкой», на которую подписан клиент
    /// Parameters:
    /// wPar - идентификатор дерева
    /// lPar - идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_DOUBLECLICK = startMessage + 55;

    /// <summary>
    /// Запрос драг&дроп. Отсылается клиенту дирижером
    /// Parameters:
    ///   wPar – идентификатор дерева
    ///   lPar – указатель на описывающую структуру
    /// </summary>
    public static readonly uint TREE_NODE_DRAG_STARTED = startMessage + 56;

    /// <summary>
    /// Запрос предварительного драг&дропа. Отсылается клиенту дирижером
    /// Parameters:
    ///   wPar – идентификатор дерева
    ///   lPar – указатель на описывающую структуру
    /// </summary>
    public static readonly uint TREE_NODE_DRAG_OVER = startMessage + 57;

    /// <summary>
    /// Подтверждение перетаскивания. Передается от клиента в дирижер
    /// Parameters:
    /// wPar - идентификатор дерева
    /// lPar - указатель на описывающую структуру
    /// </summary>
    public static readonly uint TREE_NODE_DROPPED = startMessage + 58;

    /// <summary>
    /// Сообщение о том, что ноде изменили ее заголовок (отсылается классом-«пустышкой» в дирижер)
    /// Parameters:
    ///            wPar – идентификатор дерева
    ///            lPar – идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_HEADER_EDITED = startMessage + 59;

    /// <summary>
    /// Сообщение о том, что нода развернулась (отсылается классом-«пустышкой» в дирижер)
    /// Parameters:
    ///   wPar – идентификатор дерева
    ///   lPar – идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_EXPANDED = startMessage + 60;

    /// <summary>
    /// Сообщение о том, что нода свернулась (отсылается классом-«пустышкой» в дирижер).
    /// Parameters:
    ///   wPar – идентификатор дерева
    ///   lPar – идентификатор ноды
    /// </summary>
    public static readonly uint TREE_NODE_COLLAPSED = startMessage + 61;

    /// <summary>
    /// Обработка команды состояния.
    /// Parameters:
    ///   wPar – идентификатор дерева
    ///   lPar – указатель на описывающую структуру
    /// </summary>
    public static readonly uint TREE_NODE_STATE_COMMAND = startMessage + 62;

    /// <summary>
    /// Устаревший API фокуса
    /// \deprecated
    /// </summary>
    public static readonly uint DEPRECATED_API_KEYBOARD_FOCUS = 0x641;
}

/// <summary>
/// Commands that switch the model view to a fixed projection. The nine projections occupy the
/// continuous run 0xF914 to 0xF91C, in this order: front, rear, up, down, left, right, isometry,
/// dimetry, unfold. The fields are static readonly rather than const, so they cannot serve as case
/// labels in a switch. Compare them with if statements instead.
/// </summary>
public static class ViewProjMessages
{
    /// <summary>
    /// ФРОНТАЛЬНАЯ ПРОЕКЦИЯ
    /// </summary>
    public static readonly uint VIEWPROJ_FRONT = 0xF914;

    /// <summary>
    ///  ВИД СЗАДИ
    /// </summary>
    public static readonly uint VIEWPROJ_REAR = 0xF915;
    /// <summary>
    /// ВИД СВЕРХУ
    /// </summary>
    public static readonly uint VIEWPROJ_UP = 0xF916;
    /// <summary>
    /// ВИД СНИЗУ
    /// </summary>
    public static readonly uint VIEWPROJ_DOWN = 0xF917;
    /// <summary>
    /// ВИД СЛЕВА
    /// </summary>
    public static readonly uint VIEWPROJ_LEFT = 0xF918;
    /// <summary>
    /// ВИД СПРАВА
    /// </summary>
    public static readonly uint VIEWPROJ_RIGHT = 0xF919;

    /// <summary>
    /// ИЗОМЕТРИЯ
    /// </summary>
    public static readonly uint VIEWPROJ_ISOMETRY = 0xF91A;

    /// <summary>
    /// ДИМЕТРИЯ
    /// </summary>
    public static readonly uint VIEWPROJ_DIOMETRI = 0xF91B;

    /// <summary>
    /// ВИД ВЗРЫВ
    /// </summary>
    public static readonly uint VIEWPROJ_UNFOLD = 0xF91C;

    /// <summary>
    /// 0xF91D is one past the last projection, VIEWPROJ_UNFOLD at 0xF91C. Inserting a new
    /// projection into the run would therefore collide with this value.
    /// </summary>
    public static readonly uint CM_VIEW_USER = 0xF91D;
    /// <summary>
    /// ВИДЫ ПРОЕКЦИИ ИЗДЕЛИЯ
    /// </summary>
    public static readonly uint CM_VIEW_SETTINGS = 0x29BB;

}

/// <summary>
/// Menu command identifiers for choosing and configuring a coordinate system.
/// </summary>
public static class CoordinateSystemMessages
{
    /// <summary>
    /// ВЫБОР ПОЛЬЗОВАТЕЛЬСКОЙ СК
    /// </summary>
    public static readonly uint CM_SELECTUSERCOORDSYSTEM = 0x175C;
    /// <summary>
    /// ПАРАМЕТРЫ СК
    /// </summary>
    public static readonly uint CM_CS_OPTIONS = 0x24D8;
}

/// <summary>
/// Command identifiers for main window menu items: documents, templates, numeric groups and recent
/// files. Each value must be unique among commands the host receives, because the handler matches
/// on the number alone.
/// </summary>
public static class MainWindowCommands
{
    /// <summary>
    /// 0xE130 lies 0x30 above DOCUMENT_NEW (0xE100). It shares the 0xE1xx block with DOCUMENT_NEW,
    /// DOCUMENT_OPEN and FILE_MRU_FIRST.
    /// </summary>
    public static readonly uint DOCUMENT_OPEN_NEW_TAB = 0xE130;


    /// <summary>
    /// DOCUMENT_NEW (0xE100) and DOCUMENT_OPEN (0xE101) are adjacent values.
    /// </summary>
    public static readonly uint DOCUMENT_NEW = 0xE100;
    /// <summary>
    /// OPEN
    /// </summary>
    public static readonly uint DOCUMENT_OPEN = 0xE101;
    /// <summary>
    ///  СОЗДАТЬ ПО ШАБЛОНУ
    /// </summary>
    public static readonly uint FILE_NEW_TEMPLATE = 0xA22B;

    /// <summary>
    /// ЗАФИКС.+ПАРАМЕТРИЗАЦИЯ
    /// </summary>
    public static readonly uint CREATE_BUTTON = 0xC82;

    /// <summary>
    /// ОСТАНОВ ПЕРЕМЕЩЕНИЯ
    /// </summary>
    public static readonly uint STOP_BUTTON = 0xC86;
    /// <summary>
    /// ОТМЕНА ПРИВЯЗКИ
    /// </summary>
    public static readonly uint ESCAPE_BUTTON = 0xC8B;

    /// <summary>
    /// Сообщение об изменении свойств "Группа учета" из меню пользователя
    /// </summary>
    public static readonly uint DOCSM_EDIT_GROUP_IS_CHANGED_MESSAGE = 0x72E;

    /// <summary>
    /// This command is sent by a dialog title bar button clicked.
    /// </summary>
    public static readonly uint TOLERANCE_BUTTON = 0x929; // 0x929 = WCM_TOLERANCE_BUTTON

    /// <summary>
    /// ДОБАВИТЬ ОБЪЕКТ В ГРУППУ
    /// </summary>
    public static readonly uint ADD_TO_NUMERIC_GROUP = 0x1DEC;
    /// <summary>
    /// УДАЛ. ОБЪЕКТ ИЗ ГРУППЫ
    /// </summary>
    public static readonly uint DEL_FROM_NUMERIC_GROUP = 0x1DEE;
    /// <summary>
    /// ОПУСТИТЬ ОБЪЕКТ ГРУППЫ
    /// </summary>
    public static readonly uint MOVE_DOWN_NUMERIC_GROUP = 0x1DEF;
    /// <summary>
    /// ПОДНЯТЬ ОБЪЕКТ ГРУППЫ
    /// </summary>
    public static readonly uint MOVE_UP_NUMERIC_GROUP = 0x1DF0;
    /// <summary>
    /// СОРТИРОВАТЬ ОБЪЕКТЫ ГРУППЫ
    /// </summary>
    public static readonly uint SORT_NUMERIC_GROUP = 0x1DF2;
    /// <summary>
    /// УВЕЛИЧИТЬ ВЫДЕЛЕННЫЙ
    /// </summary>
    public static readonly uint ZOOMSELECTED = 0x970;
    /// <summary>
    /// ПАРАМЕТРЫ ШАБЛОН
    /// </summary>
    public static readonly uint SetupTemplates = 0xA28;
    /// <summary>
    /// DEBUG INFORMATION
    /// Not a cm_, but command is visible from the menu
    /// </summary>
    public static readonly uint DEBUG = 0x3070;

    /// <summary>
    /// 0x8005 stands apart from the 0xE1xx document commands next to it, so it is not part of that
    /// block.
    /// </summary>
    public static readonly uint RECENT_FILES_CLEAR = 0x8005;
    /// <summary>
    /// Only the first value is fixed here. If identifiers are counted upward from 0xE110, they must
    /// stay below DOCUMENT_OPEN_NEW_TAB at 0xE130, which is 0x20 higher.
    /// </summary>
    public static readonly uint FILE_MRU_FIRST = 0xE110;

    /// <summary>
    /// УДАЛIТИ: (Резерв)
    /// </summary>
    public static readonly uint CM_REMOVE_PRODUCTPART = 0x1E42;
}

/// <summary>
/// Context menu commands for the variables tree: delete, insert function or constant, move
/// equations, import, and help. CM_ALG_EQS_UP (0x1DC7) is one above CM_ALG_EQS_DOWN (0x1DC6), so
/// the up and down values run opposite to their names.
/// </summary>
public static class VarTreeCommands
{
    /// <summary>
    /// УДАЛИТЬ
    /// </summary>
    public static readonly uint CM_ALG_DELETE = 0x1DC0;
    /// <summary>
    /// ВСТАВИТЬ ФУНКПИЮ
    /// </summary>
    public static readonly uint CM_ALG_FUNCTION = 0x1DDD;
    /// <summary>
    /// ВСТАВИТЬ КОНСТ
    /// </summary>
    public static readonly uint CM_ALG_CONSTANT = 0x1DDE;
    /// <summary>
    /// ВВЕРХ УР-Е РАСЧЕТА
    /// </summary>
    public static readonly uint CM_ALG_EQS_UP = 0x1DC7;
    /// <summary>
    /// ВНИЗ УР-Е РАСЧЕТА
    /// </summary>
    public static readonly uint CM_ALG_EQS_DOWN = 0x1DC6;
    /// <summary>
    /// ИМПОРТ
    /// </summary>
    public static readonly uint CM_FILE_LINK_INSERT_VAR = 0x1DD7;
    /// <summary>
    /// ИСПОЛЬЗ.В ПАРАМЕТРЕ
    /// </summary>
    public static readonly uint CM_ALGEBRAIC_MENU_USE_VAR = 0x1DC5;
    /// <summary>
    /// Delete searched variable from all tables
    /// </summary>
    public static readonly uint CM_DELETE_TABLE_VARIABLE = 0x1DD5;

    /// <summary>
    /// Открыть раздел офф. справки по формулам
    /// </summary>
    public static readonly uint CM_ALG_EQS_HELP = 0x1DCE;

}

/// <summary>
/// Commands for adding selected objects to document groups and for managing those groups. Values
/// run from 0x1E06 to 0x1E10 with gaps between them. Each comment names the component that sends
/// the command.
/// </summary>
public static class ComponentGroupsCommands
{
    /// <summary>
    /// Добавить выделенные объекты в группу
    /// (AddingToTheGroup)
    /// </summary>
    public static readonly uint CM_ADD2GROUP = 0x1E06;

    /// <summary>
    /// Убрать выделенные объекты из группы
    /// (AddingToTheGroup)
    /// </summary>
    public static readonly uint CM_DEL_FROM_GROUP = 0x1E07;

    /// <summary>
    /// Создать новую группу заданного типа 
    /// (DocumentGroupTab)
    /// </summary>
    public static readonly uint CM_ADD_GROUP = 0x1E09;

    /// <summary>
    /// Удалить выделенную группу 
    /// (DocumentGroupTab)
    /// </summary>
    public static readonly uint CM_DEL_GROUP = 0x1E0A;

    /// <summary>
    /// Переименовать выделенную группу 
    /// (DocumentGroupTab)
    /// </summary>
    public static readonly uint CM_RENAME_GROUP = 0x1E0E;

    /// <summary>
    /// Удалить все группы документа 
    /// (DocumentGroupTab)
    /// </summary>
    public static readonly uint CM_DEL_ALL_GROUPS = 0x1E10;
}
